/*
 * Implements the TEA block cipher over pairs of 32-bit words and wraps it in string helpers.
 * EncryptMessage turns every two ASCII bytes into one block whose two words each hold one byte. It
 * encrypts that block with a 16-character key packed into four words, and writes each result word
 * as four characters. DecryptMessage reverses this, and the Base64 helpers add UTF-8 and Base64
 * around both.
 */
using System;
using System.Text;

namespace Torvotor.Common.Encryption
{
    public class TinyEncription
    {
        public uint ConvertStringToUInt(string inputString)
        {
            // Packs the first four characters little-endian, so ABCD gives 0x44434241; shorter
            // input throws IndexOutOfRangeException.
            uint result = (uint)inputString[0];
            result += ((uint)inputString[1]) << 8;
            result += ((uint)inputString[2]) << 16; 
            result += ((uint)inputString[3]) << 24;
            return result;    
        }

        // convert uInt to an ASCII string
        private string ConvertUIntToString(uint input)
        {
            StringBuilder final = new StringBuilder();
    
            // Inverse of ConvertStringToUInt, emitting the low byte first as characters from 0 to
            // 255.
            final.Append((char)(input & 0xFF));
            final.Append((char)((input >> 8) & 0xFF));
            final.Append((char)((input >> 16) & 0xFF));
            final.Append((char)((input >> 24) & 0xFF));

            return final.ToString();
        }


        // take user string, convert to unit array
        private uint[] FormatKey(string key)
        {
            if (key.Length == 0) 
            {
                throw new ArgumentException("key must be between 1 and 16 characters in length");
            }
            // Shorter keys are padded with spaces and longer ones cut, so abc becomes abc plus 13
            // spaces, read as four 4-character words.
            key = key.PadRight(16, ' ').Substring(0,16);
            uint[] keyValue = new uint[4];
            int loop = 0;
            for (int count=0; count<key.Length; count+=4) 
            {
                keyValue[loop] = ConvertStringToUInt(key.Substring(count,4));
                loop++;
            }
            return keyValue;
        }

        // TEA ENCRYPTION ALGORITHM 
        public void CodeMessage(uint[] dataMessage, uint[] key)
        {
            uint y = dataMessage[0],
                 z = dataMessage[1],
                 sum = 0,
                 delta=0x9e3779b9,
                 n=32,
                 a = key[0],
                 b = key[1],
                 c = key[2],
                 d = key[3];

            // 32 rounds; sum grows by delta each round, so it ends at 32 times delta modulo 2^32,
            // the value decoding starts from.
            while (n-- > 0) 
            {
                sum += delta;
                y += ((z << 4) + a) ^ (z + sum) ^ ((z >> 5) + b);
                z += ((y << 4) + c) ^ (y + sum) ^ ((y >> 5) + d);
            }

            dataMessage[0]=y;
            dataMessage[1]=z;
        }

        // TEA DECRYPTION ALGORITHM
        void TinyEncryptionDecode(uint[] dataMessage, uint[] key)
        {
            uint n=32,
                sum,
                y=dataMessage[0],
                z=dataMessage[1],
                delta=0x9e3779b9,
                a=key[0],
                b=key[1],
                c=key[2],
                d=key[3];
            // delta << 5 is 32 * delta with uint wraparound, the sum left by CodeMessage's last
            // round.
            sum = delta << 5;

            while(n-- > 0)
            {
                z-= ((y<<4)+c) ^ (y+sum) ^ ((y>>5) + d);
                y-= ((z<<4)+a) ^ (z+sum) ^ ((z>>5) + b);
                sum -= delta;
            }

            dataMessage[0]=y;
            dataMessage[1]=z;
        }

        // TEA encryption
        public string EncryptMessage(string  dataMessage, string key)
        {
            if (dataMessage.Length == 0) 
            {
                throw new ArgumentException("dataMessage must be at least 1 character in length.");
            }

            uint[] bKey = FormatKey(key);

            // An odd-length message gets a trailing NUL so the bytes pair up; abc becomes abc plus
            // NUL, giving two blocks and 16 output characters.
            if (dataMessage.Length % 2 != 0) 
            {
                dataMessage += '\0';
            }
            // ASCII encoding turns characters above 127 into '?', so such text does not come back
            // unchanged.
            byte[] bMessage = Encoding.ASCII.GetBytes(dataMessage);

            string final = string.Empty;

            uint[] bufferMessage = new uint[2];
            for (int loop=0; loop < bMessage.Length; loop += 2) 
            {
                bufferMessage[0] = bMessage[loop];
                bufferMessage[1] = bMessage[loop+1];
                CodeMessage(bufferMessage, bKey);
                final += ConvertUIntToString(bufferMessage[0]);
                final += ConvertUIntToString(bufferMessage[1]);
            }

            return final;
        }

        // TEA decryption
        public string DecryptMessage(string dataMessage, string key)
        {
            uint[] bKey = FormatKey(key);

            int dLength = 0;
            uint[] bufferMessage = new uint[2];
            // Each 8-character block yields two bytes, so the input length must be a multiple of 8
            // for Substring to stay in range.
            byte[] bFinal = new byte[(dataMessage.Length/8)*2];

            for (int loop=0; loop < dataMessage.Length; loop += 8) 
            {
                bufferMessage[0] = ConvertStringToUInt(dataMessage.Substring(loop,4));
                bufferMessage[1] = ConvertStringToUInt(dataMessage.Substring(loop + 4,4));
                TinyEncryptionDecode(bufferMessage, bKey);
                // Only the low byte of each decrypted word is kept, matching the one byte per word
                // that EncryptMessage stored.
                bFinal[dLength++] =  (byte)bufferMessage[0];
                bFinal[dLength++] =  (byte)bufferMessage[1];
            }

            string final = Encoding.ASCII.GetString(bFinal,0,bFinal.Length);
            // Drops the single NUL added for odd lengths; at most one character is removed.
            if (final[final.Length-1] == '\0') 
            {
                final = final.Substring(0, final.Length-1);
            }

            return final;
        }

        public string EncryptToBase64(string dataMessage,string key)
        {
            // Ciphertext characters reach 255, so UTF-8 writes those above 127 as two bytes before
            // Base64; DecryptFromBase64 decodes the UTF-8 back to the same characters.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(
                this.EncryptMessage(dataMessage, key)));
        }

        public string DecryptFromBase64(string dataMessage, string key)
        {
            byte[] message = Convert.FromBase64String(dataMessage);
            return this.DecryptMessage(Encoding.UTF8.GetString(message, 0, message.Length), key);
        }
    }
}
