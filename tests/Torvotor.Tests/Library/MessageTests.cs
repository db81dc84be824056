/*
 * Checks that a text message written with a BinaryWriter and read into a fresh instance keeps its
 * text, properties and time to live, and that ToString shows the text.
 */
using System.IO;
using Torvotor.Copernico.Message.Impl;
using Xunit;

namespace Torvotor.Tests.Library
{
    public class MessageTests
    {
        static TextCEMessage roundTrip(TextCEMessage message)
        {
            MemoryStream stream = new MemoryStream();
            message.Write(new BinaryWriter(stream));
            // Rewinds the stream; otherwise the reader would start after the bytes just written.
            stream.Position = 0;
            TextCEMessage read = new TextCEMessage();
            read.Read(new BinaryReader(stream));
            return read;
        }

        [Fact]
        public void TextMessageReadsBackWithBaseFields()
        {
            TextCEMessage message = new TextCEMessage("call 7");
            message.Properties["CopernicoTopic"] = "conference";
            message.TimeToLive = 300000L;

            TextCEMessage read = roundTrip(message);
            Assert.Equal("call 7", read.Text);
            Assert.Equal("conference", read.Properties["CopernicoTopic"]);
            Assert.Equal(300000L, read.TimeToLive);
            Assert.Contains("text: 'call 7'", read.ToString());

            // A message with no text reads back as an empty string.
            Assert.Equal("", roundTrip(new TextCEMessage()).Text);
        }
    }
}
