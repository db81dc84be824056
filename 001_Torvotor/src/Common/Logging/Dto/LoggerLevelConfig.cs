/*
 * Mutable holder of four flags telling whether debug, info, warning and error logging are on; all
 * start false, and the properties read and write them without checks.
 */
namespace Torvotor.Common.Logging.Dto
{
    public class LoggerLevelConfig
    {
        bool debugEnable;
        bool infoEnable;
        bool warningEnable;
        bool errorEnable;

        public bool DebugEnable
        {
            get { return debugEnable; }
            set { debugEnable = value; }
        }

        public bool InfoEnable
        {
            get { return infoEnable; }
            set { infoEnable = value; }
        }

        public bool WarningEnable
        {
            get { return warningEnable; }
            set { warningEnable = value; }
        }

        public bool ErrorEnable
        {
            get { return errorEnable; }
            set { errorEnable = value; }
        }
    }  
}
