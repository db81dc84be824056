/*
 * Singleton that encrypts and decrypts with Triple DES in ECB mode with ISO 10126 padding, under
 * one key taken from a constant. The byte methods create a fresh algorithm object per call and
 * clear it afterwards. The stream method wraps a source in a decrypting CryptoStream. The Base64
 * methods convert between UTF-8 text and Base64 ciphertext through the byte methods. Failures
 * inside the byte and stream methods surface as EncryptionException.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using Torvotor.Common.Encryption;

namespace Torvotor.Common.Encryption
{
    public class TripleDESEncrypterManager : IEncrypterManager
    {
        /// <summary>
        /// Created once during type initialization; the private constructor keeps Instance the only
        /// instance.
        /// </summary>
        private static readonly TripleDESEncrypterManager instance = new TripleDESEncrypterManager();

        internal const string NMS_ENCRYPTION_KEY = "REPLACE_WITH_24CHAR_KEY!";
        byte[] key = null;

        TripleDESEncrypterManager()
        {
            // The key is the constant's UTF-8 bytes. Triple DES accepts only 16 or 24 bytes, so
            // any other length makes setting Key throw, which is wrapped as EncryptionException.
            key = System.Text.Encoding.UTF8.GetBytes(NMS_ENCRYPTION_KEY);
        }

        public static TripleDESEncrypterManager Instance
        {
            get
            {
                return instance;
            }
        }

        #region IEncrypterManager Members

        public byte[] EncryptData(byte[] input)
        {
            byte[] result;
            TripleDES tripleDES = null;
            try
            {
                tripleDES = TripleDES.Create();
                tripleDES.Key = key;
                // ISO 10126 padding rounds up to the next multiple of 8 bytes and adds a whole
                // block when the input already fits, so 5 bytes give 8 and 8 bytes give 16.
                tripleDES.Mode = CipherMode.ECB;
                tripleDES.Padding = PaddingMode.ISO10126;

                ICryptoTransform encrypter = tripleDES.CreateEncryptor();
                result = encrypter.TransformFinalBlock(input, 0, input.Length);
            }
            catch (Exception ex)
            {
                throw new EncryptionException("Error encrypting data", ex);
            }
            finally
            {
                if (tripleDES != null)
                {
                    tripleDES.Clear();
                }
            }

            return result;
        }

        public byte[] DecryptData(byte[] input)
        {
            byte[] result;
            TripleDES tripleDES = null;
            try
            {
                tripleDES = TripleDES.Create();
                tripleDES.KeySize = 192;
                tripleDES.Key = key;
                tripleDES.Mode = CipherMode.ECB;
                tripleDES.Padding = PaddingMode.ISO10126;

                ICryptoTransform decrypter = tripleDES.CreateDecryptor();
                // Input that is not a whole number of 8-byte blocks throws here and is rethrown as
                // EncryptionException.
                result = decrypter.TransformFinalBlock(input, 0, input.Length);
            }
            catch (Exception ex)
            {
                throw new EncryptionException("Error decrypting data", ex);
            }
            finally
            {
                if (tripleDES != null)
                {
                    tripleDES.Clear();
                }
            }

            return result;
        }

        public Stream DecryptData(Stream data)
        {
            TripleDES tripleDES = null;
            CryptoStream result;
            try
            {
                tripleDES = new TripleDESCryptoServiceProvider();
                tripleDES.KeySize = 192;
                tripleDES.Key = key;
                tripleDES.Mode = CipherMode.ECB;
                tripleDES.Padding = PaddingMode.ISO10126;

                ICryptoTransform decrypter = tripleDES.CreateDecryptor();
                // The returned stream decrypts as the caller reads from it, and the caller owns
                // it.
                result = new CryptoStream(data, decrypter, CryptoStreamMode.Read);
            }
            catch (Exception ex)
            {
                throw new EncryptionException("Error decrypting data", ex);
            }
            finally
            {
                if (tripleDES != null)
                {
                    tripleDES.Clear();
                }
            }

            return result;
        }

        public string DecryptFromBase64(String value)
        {
            byte[] buffTemp = Convert.FromBase64String(value);
            byte[] buff = DecryptData(buffTemp);

            // Expects Base64 ciphertext as made by EncryptToBase64; invalid Base64 throws
            // FormatException directly, not EncryptionException.
            return System.Text.Encoding.UTF8.GetString(buff, 0, buff.Length);
        }

        public string EncryptToBase64(String value)
        {
            byte[] buffTemp = System.Text.Encoding.UTF8.GetBytes(value);
            byte[] buff = EncryptData(buffTemp);

            return Convert.ToBase64String(buff);
        }

        #endregion
    }
}
