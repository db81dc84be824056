/*
 * Turns a login and password into a Base64 SHA-256 digest for comparison with another stored hash.
 * The login is upper-cased first, so its letter case does not change the result while the
 * password's does. Login, password and the fixed SALT_KEY are concatenated in that order as UTF-16
 * little-endian bytes before hashing. Any exception, such as a null login or password, is logged
 * and yields null.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Torvotor.Common.Logging;

namespace Torvotor.App.Android.Helpers
{
    public class PasswordHashHelper
    {
        private const string SALT_KEY = "SALT_PLACEHOLDER";

        /// <summary>
        /// Encoding.Unicode gives two bytes per character, so login "ab", password "c" and the salt
        /// produce 6 plus 2 times the salt length bytes.
        /// </summary>
        private static byte[] combineLoginPasswordAndSalt(string login, string password)
        {
            // Combine the raw bytes of passwords
            var loginbytes = Encoding.Unicode.GetBytes(login);
            var passwordbytes = Encoding.Unicode.GetBytes(password);
            var saltbytes = Encoding.Unicode.GetBytes(SALT_KEY);
            var newBytes = new byte[loginbytes.Length + passwordbytes.Length + saltbytes.Length];

            for (int i = 0; i < loginbytes.Length; i++)
                newBytes[i] = loginbytes[i];

            for (int i = 0; i < passwordbytes.Length; i++)
                newBytes[loginbytes.Length + i] = passwordbytes[i];

            for (int i = 0; i < saltbytes.Length; i++)
                newBytes[loginbytes.Length + passwordbytes.Length + i] = saltbytes[i];

            return newBytes;
        }

        public static string CreateHash(string login, string password)
        {
            string newHash = null;
            try
            {
                // Create the provider and compute the hash.
                SHA256 hashProvider = new SHA256Managed();
                byte[] newBytes = combineLoginPasswordAndSalt(login.ToUpper(), password);
                var bytes = hashProvider.ComputeHash(newBytes);
                // Convert the hash to base-64 so it can be compared to another hash for password.
                newHash = Convert.ToBase64String(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError(ex);
            }
            return newHash;
        }
    }
}
