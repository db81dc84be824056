/*
 * Posts a log file to the server: SendLogFile reads the named file whole as text and sends it,
 * with its file name and the worker id, through ServerChannel as a "logfile" message. Failures
 * while reading or sending are logged and returned as Error rather than thrown, so callers only
 * inspect the code.
 */
#region Using

using System;
using System.IO;
using Torvotor.Common.Logging;
using Torvotor.Core.Runtime;

#endregion

namespace Torvotor.Core.Facade.Impl
{
    public class SupportFacade
    {
        private static readonly SupportFacade instance = new SupportFacade();

        private SupportFacade()
        {
        }

        public static SupportFacade Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Sends a log file to the server, with the worker when one is logged in.
        /// </summary>
        public SendLogFileResponseCode SendLogFile(string filePath, long? workerId)
        {
            // File.Exists is also false for a null or empty path, which gives FileNotFound.
            if (!File.Exists(filePath))
            {
                return SendLogFileResponseCode.FileNotFound;
            }
            try
            {
                ServerChannel.Send("logfile", new { WorkerId = workerId, FileName = Path.GetFileName(filePath), Content = File.ReadAllText(filePath) });
                return SendLogFileResponseCode.CompletedSuccessfully;
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("SupportFacade :: Error sending log file " + filePath, ex);
                return SendLogFileResponseCode.Error;
            }
        }
    }
}
