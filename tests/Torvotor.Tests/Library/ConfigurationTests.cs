/*
 * Checks that ConfigurationManager reads a config file whose marked section was encrypted by a
 * handler. It also checks that saving writes that section encrypted again, while a reload returns
 * the plain value. Each run writes app.config beside the assembly holding ConfigurationManager and
 * forces a reload by calling its non-public static LoadConfigurationFile through reflection.
 * Dispose deletes the file again. The theory runs once for each of the two handler types.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using Torvotor.Common.Configuration;
using Torvotor.Common.Encryption;
using Xunit;

namespace Torvotor.Tests.Library
{
    public class ConfigurationTests : System.IDisposable
    {
        // The same place that ConfigurationManager reads and writes.
        static readonly string configFile = Path.GetDirectoryName(
            typeof(ConfigurationManager).Assembly.ManifestModule.FullyQualifiedName) + "\\app.config";

        static void writeConfig(IConfigurationEncryptionHandler handler)
        {
            XmlDocument document = new XmlDocument();
            // The root names the handler by its full type name. The connection section is declared
            // in configSections and marked encrypted='true', while appSettings stays plain.
            document.LoadXml("<configuration encryptionProvider='" + handler.GetType().FullName + "'>" +
                "<configSections><section name='connection' type='Torvotor.Common.Configuration.CollectionSectionHandler'/></configSections>" +
                "<appSettings><add key='server.address' value='127.0.0.1'/></appSettings>" +
                "<connection encrypted='true'><add key='user' value='tech'/></connection></configuration>");
            // Only the connection node is encrypted before saving.
            handler.EncryptNode(document.SelectSingleNode("configuration/connection"));
            document.Save(configFile);
            // Reloads so the manager reads this file rather than what it held before.
            load();
        }

        static void load()
        {
            typeof(ConfigurationManager).GetMethod("LoadConfigurationFile", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, null);
        }

        public void Dispose()
        {
            File.Delete(configFile);
        }

        [Theory]
        [InlineData(typeof(ConfigSectionTinyEncryptionHandler))]
        [InlineData(typeof(ConfigSectionTripleDESEncryptionHandler))]
        public void SavesMarkedSectionEncryptedAndReloadsItPlain(System.Type handlerType)
        {
            writeConfig((IConfigurationEncryptionHandler)System.Activator.CreateInstance(handlerType));

            Assert.Equal("127.0.0.1", ConfigurationManager.AppSettings["server.address"]);
            CollectionSectionHandler section = (CollectionSectionHandler)ConfigurationManager.GetSection("connection");
            Assert.Equal("tech", section["user"]);

            // Changes the value held in memory, which SaveConfiguration then writes back.
            section.Add("user", "supervisor");
            ConfigurationManager.SaveConfiguration();

            // The new value must not appear as plain text in the saved file.
            Assert.DoesNotContain("supervisor", File.ReadAllText(configFile));
            // A fresh load must decrypt the section and give back the changed value.
            load();
            Assert.Equal("supervisor", ((CollectionSectionHandler)ConfigurationManager.GetSection("connection"))["user"]);
            // A section not declared in configSections raises ArgumentException.
            Assert.Throws<System.ArgumentException>(() => ConfigurationManager.GetSection("undeclared"));
        }
    }
}
