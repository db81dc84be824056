#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Torvotor.Common.Logging;
using Torvotor.Copernico;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;

#endregion

namespace Torvotor.Core.Runtime.Order
{
    /// <summary>
    /// What the end-work-order wizard gathers for one order: its task data, and its media, which
    /// wait in the local database (MultimediaDao) until Finish sends the finished order.
    /// </summary>
    public class OrderContext
    {
        private readonly List<string> multimediaIds = new List<string>();

        /// <param name="orderKey">The work order's BizId, or the app's key for an order started on the spot.</param>
        public OrderContext(string orderKey)
        {
            OrderKey = orderKey;
            TaskData = new Dictionary<string, object>();
        }

        public string OrderKey { get; private set; }

        public Dictionary<string, object> TaskData { get; private set; }

        /// <summary>
        /// Keeps the data under key and id, replacing what was kept there before.
        /// </summary>
        public void AddMultimediaData(string key, string id, Stream data, string mimeType, ConnectionType connectionType)
        {
            string dataId = String.Format("{0}/{1}/{2}", OrderKey, key, id);
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                if (MultimediaDao.Instance.GetMultimediaData(dataId, connection) != null)
                {
                    MultimediaDao.Instance.DeleteMultimediaData(dataId, connection);
                }
                MultimediaDao.Instance.InsertMultimediaData(new MultimediaData(mimeType, data, connectionType), dataId, connection);
            }
            if (!multimediaIds.Contains(dataId))
            {
                multimediaIds.Add(dataId);
            }
        }

        /// <summary>
        /// Sends the finished order with its task data and media to the server, then drops the
        /// kept media and marks the work order FINISHED.
        /// </summary>
        public void Finish(long workerId)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                List<object> media = new List<object>();
                foreach (string dataId in multimediaIds)
                {
                    MultimediaData data = MultimediaDao.Instance.GetMultimediaData(dataId, connection);
                    media.Add(new { Id = dataId, data.MimeType, data.ConnectionType, Data = ((MemoryStream)data.Data).ToArray() });
                }
                ServerChannel.Send("workorder.finished", new { OrderKey, WorkerId = workerId, TaskData, Media = media });
                foreach (string dataId in multimediaIds)
                {
                    MultimediaDao.Instance.DeleteMultimediaData(dataId, connection);
                }
                multimediaIds.Clear();
                WorkOrderDao.Instance.UpdateStatus(OrderKey, "FINISHED", connection);
            }
            ApplicationLogging.LogInfo("OrderContext :: Order {0} finished", OrderKey);
        }
    }
}
