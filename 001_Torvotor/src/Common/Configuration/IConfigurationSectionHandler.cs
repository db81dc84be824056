using System.Xml;

namespace Torvotor.Common.Configuration
{
    /// <summary>
    /// Reads one section of the configuration file and writes its state back into that node.
    /// </summary>
    public interface IConfigurationSectionHandler
    {
        void LoadConfiguration(XmlNode sectionNode);

        XmlNode SaveConfiguration();
    }
}
