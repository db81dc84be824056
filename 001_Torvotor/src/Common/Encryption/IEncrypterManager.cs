/*
 * Declares encryption and decryption of byte arrays and Base64 strings, plus decryption of a
 * stream.
 */
using System.IO;

namespace Torvotor.Common.Encryption
{
    public interface IEncrypterManager
    {
        byte[] EncryptData(byte[] input);

        byte[] DecryptData(byte[] input);

        Stream DecryptData(Stream data);

        string DecryptFromBase64(string value);

        string EncryptToBase64(string value);
    }
}
