using System;

namespace Torvotor.App.Android.Helpers
{
    /// <summary>
    /// What the block dialog returns: the reason to store and the minutes the worker stays blocked.
    /// </summary>
    public class BlockUserRequest : EventArgs
    {
        public string BlockedReason { get; set; }

        public int BlockedTime { get; set; }
    }
}
