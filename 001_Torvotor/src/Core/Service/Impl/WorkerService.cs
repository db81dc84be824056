/*
 * Reads workers from the local database and sends a worker's changes to the server through
 * ServerChannel, each under its own CopernicoTopic. UpdateWorker writes locally before publishing,
 * while the photo and location methods only publish and change nothing in the database.
 */
#region Using

using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;
using Torvotor.Core.Runtime;
using Torvotor.Core.Service.Dto.Worker;

#endregion

namespace Torvotor.Core.Service.Impl
{
    public class WorkerService
    {
        private static readonly WorkerService instance = new WorkerService();

        private WorkerService()
        {
        }

        public static WorkerService Instance
        {
            get { return instance; }
        }

        public List<Worker> GetWorkers()
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                return WorkerDao.Instance.GetWorkers(null, new SQLParameters(), connection);
            }
        }

        /// <summary>
        /// Stores the worker's profile, password and block, and sends them to the server as the
        /// columns of its worker row.
        /// </summary>
        public void UpdateWorker(Worker worker)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                // The local update finishes and its connection closes before anything is sent, so
                // an update that throws is never published.
                WorkerDao.Instance.Update(worker, connection);
            }
            // BLOCKED_UNTIL uses WorkerDao.TimeFormat in the invariant culture, so digits and
            // separators do not follow the device's culture; a worker with no BlockedUntil sends
            // null.
            ServerChannel.Send("worker.update", new Dictionary<string, string>
            {
                { "BIZ_ID", worker.BizId }, { "PASSWORD", worker.Password }, { "NAME", worker.Name }, { "SURE_NAME", worker.SureName },
                { "EMAIL", worker.Email }, { "CULTURE_CODE", worker.CultureCode }, { "BLOCKED_REASON", worker.BlockedReason },
                { "BLOCKED_UNTIL", worker.BlockedUntil.HasValue ? worker.BlockedUntil.Value.ToString(WorkerDao.TimeFormat, CultureInfo.InvariantCulture) : null }
            });
        }

        /// <summary>
        /// Sends the worker's new photo to the server. The stream is read whole and left open.
        /// </summary>
        public void UpdateWorkerPhoto(Stream photo, Worker worker)
        {
            MemoryStream bytes = new MemoryStream();
            // Rewinding first sends the whole photo even when the stream was already read, which
            // requires a seekable stream.
            photo.Position = 0;
            photo.CopyTo(bytes);
            ServerChannel.Send("worker.photo", new { WorkerBizId = worker.BizId, Photo = bytes.ToArray() });
        }

        public void SendWorkerLocation(WorkerLocationDto location)
        {
            ServerChannel.Send("worker.location", location);
        }
    }
}
