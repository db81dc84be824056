namespace Torvotor.Core.Runtime
{
    /// <summary>
    /// The tenant the app works for (the company chosen at its first start) and the topics it
    /// talks on.
    /// </summary>
    public static class TorvotorProperties
    {
        public static string TenantId { get; set; }

        /// <summary>
        /// Where the device's messages to the server go.
        /// </summary>
        public static string ServerTopic
        {
            get { return string.Format("torvotor.server.{0}", TenantId); }
        }

        /// <summary>
        /// Where the messages to one worker's device go.
        /// </summary>
        public static string UserTopic(long workerId)
        {
            return string.Format("torvotor.mobile.user.{0}.{1}", TenantId, workerId);
        }
    }
}
