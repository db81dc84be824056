/*
 * An installation at a site: SiteId holds the site's key, and Site holds the linked object once it
 * is set.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class Installation
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public long SiteId { get; set; }
        public Site Site { get; set; }
    }
}
