using System.Collections.Generic;

namespace Torvotor.Core.Service.ModelUpdater.Dto
{
    /// <summary>
    /// One row the server sends: its table, its column values by column name and whether it is
    /// deleted. BIZ_ID names the row, or UNIQUE_ID in a table without BIZ_ID.
    /// </summary>
    public class ModelUpdate
    {
        public string Table { get; set; }
        public Dictionary<string, string> Values { get; set; }
        public bool Deleted { get; set; }
    }
}
