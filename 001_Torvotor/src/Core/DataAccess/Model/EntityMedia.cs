namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// A file the server holds for a customer, site, installation or work order; Url is where
    /// it is downloaded from.
    /// </summary>
    public class EntityMedia
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Name { get; set; }
        public string MimeType { get; set; }
        public string Url { get; set; }
    }
}
