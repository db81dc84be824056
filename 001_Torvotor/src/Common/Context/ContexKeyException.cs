/*
 * A serializable ApplicationException whose only constructor takes both a message and an inner
 * exception.
 */
using System;

namespace Torvotor.Common.Context
{
    [Serializable]
    public class ContexKeyException : ApplicationException
    {
        public ContexKeyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
