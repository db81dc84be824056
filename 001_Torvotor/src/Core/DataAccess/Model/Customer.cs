/*
 * A customer, known only by its local id and business id.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class Customer
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
    }
}
