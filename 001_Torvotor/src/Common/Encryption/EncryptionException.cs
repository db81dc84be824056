/*
 * A serializable ApplicationException whose only constructor takes both a message and an inner
 * exception.
 */
using System;

namespace Torvotor.Common.Encryption
{
    [Serializable]
    public class EncryptionException : ApplicationException
    {
        public EncryptionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
