/*
 * Subscribes to the worker's own topic and turns each work-order message into local database
 * changes followed by an event. onMessage applies the updates through ModelUpdaterService before
 * raising OnWorkOrderChanged, so subscribers that read the database already see the new rows.
 * Dispose ends the subscription.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Torvotor.Common.Logging;
using Torvotor.Copernico;
using Torvotor.Copernico.Message;
using Torvotor.Copernico.Message.Impl;
using Torvotor.Core.Service.ModelUpdater;
using Torvotor.Core.Service.ModelUpdater.Dto;

#endregion

namespace Torvotor.Core.Runtime
{
    public delegate void WorkOrderChanged(List<string> workOrdersBizId);

    /// <summary>
    /// Listens on the worker's topic for the work orders the server assigns or changes (a JSON
    /// message with CopernicoTopic "workorder" holding model updates): applies the updates and
    /// raises OnWorkOrderChanged with the BizIds of the orders among them.
    /// </summary>
    public class WorkOrderAckService : IDisposable
    {
        private readonly IDisposable subscription;

        public WorkOrderAckService(long workerId)
        {
            try
            {
                subscription = MessageManager.Instance.Subscribe(TorvotorProperties.UserTopic(workerId), onMessage);
            }
            catch (Exception ex)
            {
                // A failed subscription is logged instead of thrown, so the service is still built
                // but never receives messages, and subscription stays null.
                ApplicationLogging.LogError("WorkOrderAckService :: Cannot listen for work orders", ex);
            }
        }

        public event WorkOrderChanged OnWorkOrderChanged;

        public void Dispose()
        {
            if (subscription != null)
            {
                subscription.Dispose();
            }
        }

        private void onMessage(BaseCEMessage message)
        {
            string topic;
            JsonCEMessage jsonMessage = message as JsonCEMessage;
            // Messages of another type, without a CopernicoTopic property, or with another topic
            // are ignored.
            if (jsonMessage == null || !message.Properties.TryGetValue("CopernicoTopic", out topic) || topic != "workorder")
            {
                return;
            }
            List<ModelUpdate> updates = jsonMessage.GetContent<List<ModelUpdate>>();
            ModelUpdaterService.Instance.ApplyModelUpdates(updates);
            // Deleted WORK_ORDER rows count too, and updates to other tables add no BizId.
            List<string> bizIds = updates.Where(update => update.Table == "WORK_ORDER").Select(update => update.Values["BIZ_ID"]).ToList();
            ApplicationLogging.LogInfo("WorkOrderAckService :: Work orders changed: {0}", string.Join(",", bizIds));
            // Copying the delegate first means a handler removed after the null check cannot leave
            // a null to invoke.
            WorkOrderChanged handler = OnWorkOrderChanged;
            if (handler != null)
            {
                handler(bizIds);
            }
        }
    }
}
