using System;

namespace Torvotor.Core.DataAccess.Model
{
    /// <summary>
    /// Password is the hash of login and password; BlockedUntil is UTC.
    /// </summary>
    public class Worker
    {
        public long UniqueId { get; set; }
        public string BizId { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string SureName { get; set; }
        public string Email { get; set; }
        public string CultureCode { get; set; }
        public DateTime? BlockedUntil { get; set; }
        public string BlockedReason { get; set; }
    }
}
