using System.Collections.Generic;

namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// A customer's site. GeoX holds the latitude and GeoY the longitude, as text.
    /// </summary>
    public class Site
    {
        public Site()
        {
            Installations = new List<Installation>();
        }

        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string GeoX { get; set; }
        public string GeoY { get; set; }
        public long CustomerId { get; set; }
        public Customer Customer { get; set; }
        public List<Installation> Installations { get; set; }
    }
}
