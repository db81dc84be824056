/*
 * Holds a configuration section's name and the type name of the handler that parses it; the
 * constructor sets both once and the two properties only read them.
 */
namespace Torvotor.Common.Configuration.ConfigSections
{
    public class ConfigSectionInfoItem
    {
        private string mSectionName;
        private string mHandlerType;

        public ConfigSectionInfoItem(string sectionName, string handlerType)
        {
            mSectionName = sectionName;
            mHandlerType = handlerType;
        }

        public string SectionName
        {
            get
            {
                return mSectionName;
            }
        }

        public string HandlerType
        {
            get
            {
                return mHandlerType;
            }
        }
    }
}
