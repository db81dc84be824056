using System;
using System.Globalization;

namespace Torvotor.Core.Service.ModelUpdater.Dto
{
    /// <summary>
    /// One dynamic property of an entity, as the server sends it in a model update.
    /// </summary>
    public class DynamicData
    {
        public long UniqueId { get; set; }
        public long? ParentId { get; set; }
        public bool HasChildren { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// The values for the columns UNIQUE_ID, EUID_HASH, PARENT_ID, HAS_CHILDREN, NAME, VALUE,
        /// as SQL literals.
        /// </summary>
        public string ParseForInsert(string euidHash)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}, {5}",
                UniqueId, quote(euidHash), ParentId.HasValue ? ParentId.Value.ToString(CultureInfo.InvariantCulture) : "NULL",
                HasChildren ? 1 : 0, quote(Name), quote(Value));
        }

        private static string quote(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }
    }
}
