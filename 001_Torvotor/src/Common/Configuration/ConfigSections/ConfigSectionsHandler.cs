/*
 * Reads the direct "section" children of a configSections node into a table keyed by section name,
 * so a section handler's type name can later be looked up by name. Saving the table back as XML is
 * not supported.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Torvotor.Common.Configuration.ConfigSections
{
    public class ConfigSectionsHandler : IConfigurationSectionHandler
    {
        Dictionary<string,ConfigSectionInfoItem> mSectionItems =null;

        public ConfigSectionsHandler()
        {
            mSectionItems = new Dictionary<string, ConfigSectionInfoItem>();
        }

        /// <summary>
        /// Returns null rather than throwing when no section of that name was declared.
        /// </summary>
        public ConfigSectionInfoItem this[string sectionName]
        {
            get
            {
                ConfigSectionInfoItem item;
                mSectionItems.TryGetValue(sectionName, out item);
                return item;
            }

        }

        #region IConfigurationSectionHandler Members

        public void LoadConfiguration(XmlNode sectionNode)
        {
            XmlNodeList sectionNodes = sectionNode.SelectNodes("section");

            // Clearing first makes a reload replace the table. A repeated name makes
            // Dictionary.Add throw, and a missing name or type attribute throws when .Value is
            // read.
            mSectionItems.Clear();

            ConfigSectionInfoItem item = null;
            foreach (XmlNode node in sectionNodes)
            {
                item = new ConfigSectionInfoItem(
                    node.Attributes["name"].Value,
                    node.Attributes["type"].Value);
                mSectionItems.Add(item.SectionName, item);
            }
        }

        public XmlNode SaveConfiguration()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
