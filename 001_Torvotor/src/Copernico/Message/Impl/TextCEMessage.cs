/*
 * Carries one string on top of the base message, writing it after the base fields with
 * BinaryWriter and reading it back in the same order with BinaryReader. A null text is sent as an
 * empty string, so a null text comes back as "" after a round trip, never as null.
 */
using System;
using System.Text;
using System.IO;

using Torvotor.Copernico.Message;

namespace Torvotor.Copernico.Message.Impl
{
    public class TextCEMessage
        : BaseCEMessage, ITextCEMessage
    {
        private string text;

        /* ---------------- Constructors ---------------- */
        public TextCEMessage()
        {
        }

        public TextCEMessage( string text )
        {
            this.text = text;
        }

        /* ---------------- ICEMessage ---------------- */
        public override void Write( BinaryWriter writer )
        {
            // The base fields come first. Read must follow the same order, or the string would be
            // read from the wrong bytes.
            base.Write( writer );

            if( text == null )
            {
                // BinaryWriter.Write(string) throws on null, so an empty string takes its place
                // and Read always gets a string.
                writer.Write( "" );
            }
            else
            {
                writer.Write( text );
            }
        }

        public override void Read( BinaryReader reader )
        {
            base.Read( reader );

            text = reader.ReadString();
        }

        /* ---------------- Object.ToString() ---------------- */
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append( "[ " ).Append( base.ToString() );
            buf.Append( "text: '" ).Append( trimText( this.text ) ).Append( "' ]" );

            return buf.ToString();
        }

        /* ---------------- ITextCEMessage ---------------- */
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }
    }
}
