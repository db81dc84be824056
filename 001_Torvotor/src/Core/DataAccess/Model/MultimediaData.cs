using System.IO;
using Torvotor.Copernico;

namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// A piece of media waiting to be sent: its mime type, its bytes and the channel it goes by.
    /// </summary>
    public class MultimediaData
    {
        public MultimediaData(string mimeType, Stream data, ConnectionType connectionType)
        {
            MimeType = mimeType;
            Data = data;
            ConnectionType = connectionType;
        }

        public string MimeType { get; private set; }
        public Stream Data { get; private set; }
        public ConnectionType ConnectionType { get; private set; }
    }
}
