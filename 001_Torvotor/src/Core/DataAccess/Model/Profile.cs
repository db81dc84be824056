/*
 * A profile with its id, business id, caption and an active flag.
 */
namespace Torvotor.Core.DataAccess.Model
{
    public class Profile
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Caption { get; set; }
        public bool Active { get; set; }
    }
}
