using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Torvotor.Copernico.Message
{
    /// <summary>
    /// The fields every Copernico message carries: its time to live and its string properties
    /// (such as CopernicoTopic and CopernicoMessageType). Subclasses write and read their own
    /// fields after these.
    /// </summary>
    public abstract class BaseCEMessage
    {
        private const int MaxTextLength = 100;

        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public IDictionary<string, string> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Milliseconds; 0 means the message does not expire.
        /// </summary>
        public long TimeToLive { get; set; }

        public virtual void Write(BinaryWriter writer)
        {
            writer.Write(TimeToLive);
            writer.Write(properties.Count);
            foreach (KeyValuePair<string, string> property in properties)
            {
                writer.Write(property.Key);
                writer.Write(property.Value ?? "");
            }
        }

        public virtual void Read(BinaryReader reader)
        {
            TimeToLive = reader.ReadInt64();
            properties.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                properties[key] = reader.ReadString();
            }
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("timeToLive: ").Append(TimeToLive).Append(", properties: {");
            buf.Append(String.Join(", ", properties)).Append("}, ");
            return buf.ToString();
        }

        /// <summary>
        /// Cuts a long text for logging; a null text shows as "null".
        /// </summary>
        protected static string trimText(string text)
        {
            if (text == null)
            {
                return "null";
            }
            return text.Length > MaxTextLength ? text.Substring(0, MaxTextLength) + "..." : text;
        }
    }
}
