using System.Collections.Generic;
using Torvotor.Core.Service.ModelUpdater.Dto;

namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// A kind of asset; DynamicProperties holds its dynamic properties by name (e.g. "UNIT").
    /// </summary>
    public class AssetType
    {
        public AssetType()
        {
            DynamicProperties = new Dictionary<string, DynamicData>();
        }

        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Caption { get; set; }
        public GroupAssetType GroupAssetType { get; set; }
        public Dictionary<string, DynamicData> DynamicProperties { get; set; }
    }
}
