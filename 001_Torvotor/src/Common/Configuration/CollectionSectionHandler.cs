/*
 * Holds string key-value pairs read from the <add key value> children of one configuration node,
 * and writes them back into that same node. LoadConfiguration stores the node and refills the
 * dictionary. It must run before SaveConfiguration, which replaces the add children with the
 * current items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Torvotor.Common.Configuration
{
    /// <summary>
    /// A section of string pairs written as &lt;add key="..." value="..."/&gt; elements, such as
    /// appSettings.
    /// </summary>
    public class CollectionSectionHandler : IConfigurationSectionHandler, IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> mItems = new Dictionary<string, string>();
        private XmlNode mSectionNode;

        /// <summary>
        /// A key added again takes the new value.
        /// </summary>
        public void Add(string key, string value)
        {
            mItems[key] = value;
        }

        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                mItems.TryGetValue(key, out value);
                return value;
            }
        }

        #region IConfigurationSectionHandler Members

        public void LoadConfiguration(XmlNode sectionNode)
        {
            mSectionNode = sectionNode;
            // Clearing first makes a reload replace the earlier items instead of merging with
            // them.
            mItems.Clear();
            foreach (XmlNode node in sectionNode.SelectNodes("add"))
            {
                // Each add element needs both attributes. When a key repeats in the XML, the last
                // value read is kept.
                Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
            }
        }

        public XmlNode SaveConfiguration()
        {
            XmlNodeList oldNodes = mSectionNode.SelectNodes("add");
            // Removing from the end keeps the indexes of the nodes not yet removed valid. Child
            // nodes other than add are left in place.
            for (int i = oldNodes.Count - 1; i >= 0; i--)
            {
                mSectionNode.RemoveChild(oldNodes[i]);
            }
            // Elements are written in the dictionary's enumeration order, which need not match the
            // order they were read in.
            foreach (KeyValuePair<string, string> item in mItems)
            {
                XmlElement element = mSectionNode.OwnerDocument.CreateElement("add");
                element.SetAttribute("key", item.Key);
                element.SetAttribute("value", item.Value);
                mSectionNode.AppendChild(element);
            }
            return mSectionNode;
        }

        #endregion

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
