/*
 * Encrypts or decrypts a configuration section's attribute values in place with TinyEncription and
 * a constant key, storing the ciphertext as Base64. Both methods recurse through element children
 * and change only the attributes of elements that have no child nodes at all. They skip the
 * "encrypted" marker and empty values. A failure is logged and rethrown as EncryptionException
 * naming the node and attribute being processed.
 */
using System;

using System.Xml;

using Torvotor.Common.Configuration;
using Torvotor.Common.Encryption;
using Torvotor.Common.Logging;

namespace Torvotor.Common.Encryption
{
    public class ConfigSectionTinyEncryptionHandler : IConfigurationEncryptionHandler
    {


        /// <summary>
        /// Passed to TinyEncription, which pads or cuts any key to 16 characters.
        /// </summary>
        const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        TinyEncription mTinyEncryption;

        public ConfigSectionTinyEncryptionHandler()
        {
            mTinyEncryption = new TinyEncription();
        }

        #region IConfigurationEncryptionHandler Members

        public void EncryptNode(XmlNode sectionNode)
        {
            string nodeName= "";
            string attribName = "";
            try
            {
                // An element with any child node, even just text, takes this branch, so its own
                // attributes, such as the section's encrypted flag, stay as they are.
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
                        attribName=attrib.Name;
                        if (!"encrypted".Equals(attribName))
                        {
                            // Empty values are skipped, since EncryptMessage throws on an empty
                            // message.
                            if (attrib.Value != "")
                            {
                                attrib.Value = mTinyEncryption.EncryptToBase64(
                                    attrib.Value, EncryptionKey);
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure deep in the recursion is logged and wrapped there, then logged and
                // wrapped again by each enclosing call, whose node and attribute names are still
                // empty.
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
                if (sectionNode.HasChildNodes){
                    foreach (XmlNode node in sectionNode.ChildNodes){
                        if (node.NodeType == XmlNodeType.Element){
                            DecryptNode(node);
                        }
                    }
                }else{
                    nodeName = sectionNode.Name;
                    foreach (XmlAttribute attrib in sectionNode.Attributes)
                    {
                        attribName = attrib.Name;
                        if (!"encrypted".Equals(attribName))
                        {
                            if (attrib.Value != "")
                            {
                                // Reverses EncryptToBase64; a value that is not Base64 makes
                                // Convert.FromBase64String throw FormatException, which lands in
                                // the catch below.
                                attrib.Value = mTinyEncryption.DecryptFromBase64(attrib.Value, EncryptionKey);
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
