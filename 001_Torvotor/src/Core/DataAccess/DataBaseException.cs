/*
 * A message-only exception of the data layer, thrown for example when no database path is set.
 */
using System;

namespace Torvotor.Core.DataAccess
{
    [Serializable]
    public class DataBaseException : ApplicationException
    {
        public DataBaseException(string message)
            : base(message)
        {
        }
    }
}
