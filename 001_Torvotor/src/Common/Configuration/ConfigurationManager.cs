#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using Torvotor.Common.Configuration.ConfigSections;
using Torvotor.Common.Reflection;

#endregion

namespace Torvotor.Common.Configuration
{
    /// <summary>
    /// Process-wide holder for the application settings and the parsed configuration sections. All
    /// state is static and is set up once by the static constructor.
    /// </summary>
    public class ConfigurationManager
    {
        #region private fields

        private static readonly IReflectionManager reflectionManager;
        private static XmlDocument mConfigurationDocument;

        private static CollectionSectionHandler mAppSettings;

        private static readonly Dictionary<string, XmlNode> mSections;
        private static readonly Dictionary<string, IConfigurationSectionHandler> mSectionHandlers;
        private static ConfigSectionsHandler mSectionHandlersInfo;

        #endregion

        #region constructor

        /// <summary>
        /// Runs before the first use of any member. The collections are created before
        /// LoadConfigurationFile runs so that it can fill them.
        /// </summary>
        static ConfigurationManager()
        {
            reflectionManager = ReflectionManager.Instance;
            mSections = new Dictionary<string, XmlNode>();
            mSectionHandlers = new Dictionary<string, IConfigurationSectionHandler>();
            mAppSettings = new CollectionSectionHandler();
            LoadConfigurationFile();
        }
        #endregion constructor
        #region private access methods
        /// <summary>
        /// Gets the full qualified file
        /// name of the config file
        /// </summary>
        private static string GetConfigFileName()
        {

            // The directory comes from the manifest module path of the calling assembly, and the
            // file name is joined with a backslash separator.
            Assembly thisAssembly = Assembly.GetCallingAssembly();
            string configFile = Path.GetDirectoryName(thisAssembly.ManifestModule.FullyQualifiedName) + "\\app.config";

            return configFile;
        }

        /// <summary>
        /// Loads the config file, its "configSections" declarations, every section node
        /// (decrypting the marked ones) and the "appSettings" pairs. Without a file nothing is
        /// loaded, so no section can be read and the configuration can't be saved.
        /// </summary>
        private static void LoadConfigurationFile()
        {
            mSectionHandlersInfo = new ConfigSectionsHandler();
            string configFile = GetConfigFileName();
            if (!File.Exists(configFile))
            {
                mConfigurationDocument = null;
                return;
            }

            mConfigurationDocument = new XmlDocument();
            mConfigurationDocument.Load(configFile);

            XmlNode sectionsNode = mConfigurationDocument.SelectSingleNode("configuration/configSections");
            if (sectionsNode != null)
            {
                mSectionHandlersInfo.LoadConfiguration(sectionsNode);
            }

            ParseSectionNodes();

            XmlNode appSettingsNode;
            if (mSections.TryGetValue("appSettings", out appSettingsNode))
            {
                CollectionSectionHandler appSettings = new CollectionSectionHandler();
                appSettings.LoadConfiguration(appSettingsNode);
                LoadApplicationSettings(appSettings);
            }
        }

        /// <summary>
        /// Loads application settings
        /// from a dictionary (appSettings section)
        /// </summary>
        private static void LoadApplicationSettings(CollectionSectionHandler 
            appSettings)
        {
            // Any exception raised while enumerating or adding a pair comes out as
            // FileNotFoundException, and the original exception is not kept.
            try
            {
                foreach (KeyValuePair<string,string> keyPair in appSettings)
                {
                    mAppSettings.Add(keyPair.Key, keyPair.Value);
                }
            }
            catch (Exception)
            {
                throw new FileNotFoundException(
                    "Unable to read app.properties file");
            }
        }

        /// <summary>
        /// adds all the sections informed in the configuration
        /// file's root node, to the parsed sections collection
        /// </summary>
        private static void ParseSectionNodes()
        {
            //try to get the configuration root node
            XmlNode configurationNode =
                mConfigurationDocument.SelectSingleNode("configuration");

            //check for the configuration node
            if (configurationNode== null)
            {
                // mConfigurationDocument must already be loaded. Every section is read from the
                // direct children of this root element.
                throw new Exception(@"the configuration file does not have a proper format, missing configuration root node");
            }

            //clear the sections collection
            mSectionHandlers.Clear();
            // Both caches are cleared together, so no handler built from an older node is kept.
            mSections.Clear();
            //get the encryption provider for all the configuration 
            IConfigurationEncryptionHandler encryptionProvider = null;
            bool encryptSections = false;
            XmlAttribute providerAttrib = configurationNode.Attributes[
                "encryptionProvider"];
            // Without the encryptionProvider attribute, no section is decrypted, even one marked
            // encrypted.
            if (providerAttrib != null)
            {
                encryptionProvider =
                    (IConfigurationEncryptionHandler)reflectionManager.CreateInstance(
                    providerAttrib.Value);
                encryptSections = true;
            }

            //add all the sections to the collection
            foreach (XmlNode childNode in configurationNode.ChildNodes)
            {
                // Comments, whitespace and other non-element nodes are not treated as sections.
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                //check if this section has the encryption attribute and
                //that is set to true and work as necessary
                if (encryptSections)
                {
                    XmlAttribute encryptAttr = childNode.Attributes["encrypted"];
                    // Only the exact lowercase value "true" marks a section as encrypted.
                    if (encryptAttr != null && encryptAttr.Value == "true")
                    {
                        // Decryption happens in place, so the stored node and the document both
                        // hold plain values after parsing.
                        encryptionProvider.DecryptNode(childNode);
                    }
                }

                // Section element names must be unique, because Dictionary.Add throws on a
                // repeated name.
                mSections.Add(childNode.Name, childNode);
            }
        }

        /// <summary>
        /// Gets the specified configuration section for the
        /// configuration section handler cache collection
        /// </summary>
        private static IConfigurationSectionHandler LoadSectionHandler(string sectionName)
        {
            // Handlers are created lazily and cached by section name, so later calls return the
            // same instance.
            IConfigurationSectionHandler handler = null;
            if (mSectionHandlers.ContainsKey(sectionName))
            {
                handler = mSectionHandlers[sectionName];
            }
            else
            {

                // The indexer returns null for an undeclared name instead of throwing.
                ConfigSectionInfoItem sectionInfo = mSectionHandlersInfo[sectionName];
                if (sectionInfo == null)
                {
                    throw new ArgumentException(@"the section provided has no ""section"" configuration in the config file ""configSections""");
                }

                try
                {
                    handler = (IConfigurationSectionHandler) reflectionManager.CreateInstance(
                        sectionInfo.HandlerType);

                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(@"the section ""{0}"" with handler ""{1}"" couldn't be instantiated", 
                    sectionName, sectionInfo.HandlerType), ex);
                }

                // The handler is cached only after LoadConfiguration succeeds, so a section that
                // failed is tried again on the next call. A section declared but absent from the
                // document fails here with KeyNotFoundException, wrapped.
                try
                {
                    handler.LoadConfiguration(mSections[sectionName]);
                    mSectionHandlers.Add(sectionName, handler);
                }
                catch (Exception ex)
                {
                    throw new Exception("there was a problem parsing the" +
                    " configuration section with name \"" +
                    sectionName + "\"", ex);
                }
            }

            return handler;
        }

        /// <summary>
        /// Encrypt the sections node that have the encrypted 
        /// attribute set to true
        /// </summary>
        private static void ApplyEncryptionProvider()
        {
            //try to get the configuration root node
            XmlNode configurationNode =
                mConfigurationDocument.SelectSingleNode("configuration");

            //check for the configuration node
            if (configurationNode == null)
            {
                // Mirror of the decryption pass in ParseSectionNodes. It re-encrypts the marked
                // sections in the document just before the file is written.
                throw new Exception(@"the configuration file does not have a proper format, missing configuration root node");
            }

            //get the encryption provider for all the configuration 
            IConfigurationEncryptionHandler encryptionProvider = null;
            bool encryptSections = false;
            
            XmlAttribute providerAttrib = configurationNode.Attributes[
                "encryptionProvider"];
            
            if (providerAttrib != null)
            {
                encryptionProvider =
                    (IConfigurationEncryptionHandler)reflectionManager.CreateInstance(
                    providerAttrib.Value);
                encryptSections = true;
            }

            //encrypt the marked sections
            foreach (XmlNode childNode in configurationNode.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                //check if this section has the encryption attribute and
                //that is set to true and work as necessary
                if (encryptSections)
                {
                    XmlAttribute encryptAttr = childNode.Attributes["encrypted"];
                    if (encryptAttr != null && encryptAttr.Value == "true")
                    {
                        encryptionProvider.EncryptNode(childNode);
                    }
                }
            }
        }

        #endregion

        #region public access methods

        /// <summary>
        /// Gets the specified configuration section from the config file
        /// </summary>
        public static object GetSection(string sectionName)
        {
            // The handler itself is returned, and callers cast it to the type they expect.
            IConfigurationSectionHandler handler = LoadSectionHandler(sectionName);
            return handler;
        }

        /// <summary>
        /// Adds to the existing settings, so calling this more than once merges every input into
        /// the same collection.
        /// </summary>
        public static void Initialize(CollectionSectionHandler appSettings)
        {
            LoadApplicationSettings(appSettings);
        }

        /// <summary>
        /// Saves the current configuration state to disk
        /// </summary>
        public static void SaveConfiguration()
        {

            //check if the document was loaded correctly
            if (mConfigurationDocument == null)
            {
                throw new Exception(@"the configuration couldn't be saved because it was not loaded");
            }

            //iterate thru all the configuration elements and call
            //the save method
            try
            {
                // Order matters. Handlers first write their state back into their nodes, then the
                // marked sections are encrypted, then the file is written. The reload afterwards
                // brings back the plain in-memory values.
                foreach (KeyValuePair<string, IConfigurationSectionHandler>
                    handler in mSectionHandlers)
                {
                    handler.Value.SaveConfiguration();
                }

                ApplyEncryptionProvider();

                mConfigurationDocument.Save(GetConfigFileName());
            }
            catch (Exception ex)
            {
                throw new Exception(@"an error ocurred while saving the configuration back to the file", ex);
            }

            LoadConfigurationFile();
        }

        #endregion

        #region public properties

        public static CollectionSectionHandler AppSettings
        {
            get
            {
                // Always the same instance, so changes made through it are seen by every caller.
                return mAppSettings;
            }
        }

        #endregion
    }
}
