/*
 * Declares encryption and decryption of one configuration section's XML node.
 */
using System.Xml;

namespace Torvotor.Common.Configuration
{
    public interface IConfigurationEncryptionHandler
    {
        void EncryptNode(XmlNode sectionNode);

        void DecryptNode(XmlNode sectionNode);
    }
}
