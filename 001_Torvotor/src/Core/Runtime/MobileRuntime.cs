using System;

namespace Torvotor.Core.Runtime
{
    /// <summary>
    /// What runs for the logged-in worker while the session lasts.
    /// </summary>
    public class MobileRuntime : IDisposable
    {
        public MobileRuntime(long workerId)
        {
            WorkOrderAckService = new WorkOrderAckService(workerId);
        }

        public WorkOrderAckService WorkOrderAckService { get; private set; }

        public void Dispose()
        {
            WorkOrderAckService.Dispose();
        }
    }
}
