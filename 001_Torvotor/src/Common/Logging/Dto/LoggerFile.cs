/*
 * Mutable data holder describing one log file by name, last modification time, URL and size, with
 * plain get and set properties and no checks on the values.
 */
using System;

namespace Torvotor.Common.Logging.Dto
{
    public class LoggerFile
    {
        string name;
        DateTime modificationDate;
        string url;
        long size;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public DateTime ModificationDate
        {
            get { return modificationDate; }
            set { modificationDate = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public long Size
        {
            get { return size; }
            set { size = value; }
        }
    }
}
