/*
 * Encrypts or decrypts a configuration section's attribute values in place through the shared
 * TripleDESEncrypterManager, which writes and reads Base64 text. Both methods descend through
 * element children and change only the attributes of elements with no child nodes, leaving the
 * "encrypted" marker and empty values alone. Errors are logged and rethrown as EncryptionException
 * with the node and attribute in progress.
 */
using System;

using System.Xml;

using Torvotor.Common.Configuration;
using Torvotor.Common.Encryption;
using Torvotor.Common.Logging;

namespace Torvotor.Common.Encryption
{
    public class ConfigSectionTripleDESEncryptionHandler : IConfigurationEncryptionHandler
    {

        /// <summary>
        /// The shared singleton, so every handler uses the same key.
        /// </summary>
        IEncrypterManager encrypterManager = TripleDESEncrypterManager.Instance;

        #region IConfigurationEncryptionHandler Members

        public void EncryptNode(XmlNode sectionNode)
        {
            string nodeName = "";
            string attribName = "";
            try
            {
                // Elements holding any child node, text included, are only descended into; their
                // own attributes, such as the section's encrypted flag, are never transformed.
                if (sectionNode.HasChildNodes)
                {
                    foreach (XmlNode node in sectionNode.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            EncryptNode(node);
                        }
                    }
                }
                else
                {
                    nodeName = sectionNode.Name;

                    foreach (XmlAttribute attrib in sectionNode.Attributes)
                    {
                        attribName = attrib.Name;
                        if (!"encrypted".Equals(attribName))
                        {
                            // Skipping empty values keeps them empty in the file. As an example, a
                            // 5-byte value becomes one 8-byte block, which is 12 Base64
                            // characters.
                            if (attrib.Value != "")
                            {
                                attrib.Value = encrypterManager.EncryptToBase64(attrib.Value);
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A nested failure is logged and wrapped at the leaf, then again by every
                // enclosing call, where the node and attribute names are still empty.
                ApplicationLogging.LogError(ex);
                throw new EncryptionException(
                    String.Format("Error in encrypt section process. Section:{0} Attribute:{1}",
                    nodeName, attribName),
                    ex);
            }
        }

        public void DecryptNode(XmlNode sectionNode)
        {
            string nodeName = "";
            string attribName = "";
            try
            {
                if (sectionNode.HasChildNodes)
                {
                    foreach (XmlNode node in sectionNode.ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            DecryptNode(node);
                        }
                    }
                }
                else
                {
                    nodeName = sectionNode.Name;

                    foreach (XmlAttribute attrib in sectionNode.Attributes)
                    {
                        attribName = attrib.Name;
                        if (!"encrypted".Equals(attribName))
                        {
                            if (attrib.Value != "")
                            {
                                // Text that is not Base64, or not a whole number of 8-byte blocks,
                                // throws and ends up in the catch.
                                attrib.Value = encrypterManager.DecryptFromBase64(attrib.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError(ex);
                throw new EncryptionException(
                    String.Format("Error in decrypt section process. Section:{0} Attribute:{1}",
                    nodeName, attribName),
                    ex);
            }
        }

        #endregion
    }
}
