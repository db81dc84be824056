#region Using

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;
using Torvotor.Core.Runtime;

#endregion

namespace Torvotor.Core.Service.Impl
{
    /// <summary>
    /// Work orders, each with its type and target site, and the worker's acknowledgment of them.
    /// </summary>
    public class WorkOrderService
    {
        private static readonly WorkOrderService instance = new WorkOrderService();

        private WorkOrderService()
        {
        }

        public static WorkOrderService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The query is the tail of a select over WORK_ORDER WO: from its FROM, or from extra
        /// columns such as ", (...) AS DISTANCE FROM ...".
        /// </summary>
        public List<WorkOrder> GetWorkOrdersByQuery(string query, SQLParameters parameters)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                List<WorkOrder> workOrders = WorkOrderDao.Instance.GetWorkOrders(query, parameters, connection);
                Dictionary<long, WorkOrderType> types = getWorkOrderTypes(connection).ToDictionary(type => type.UniqueId);
                Dictionary<long, Site> sites = new Dictionary<long, Site>();
                foreach (WorkOrder workOrder in workOrders)
                {
                    WorkOrderType type;
                    if (workOrder.WorkOrderTypeId.HasValue && types.TryGetValue(workOrder.WorkOrderTypeId.Value, out type))
                    {
                        workOrder.WorkOrderType = type;
                    }
                    if (workOrder.TargetSiteId.HasValue)
                    {
                        long siteId = workOrder.TargetSiteId.Value;
                        if (!sites.ContainsKey(siteId))
                        {
                            sites[siteId] = CustomerService.Instance.GetSiteById(siteId, connection);
                        }
                        workOrder.TargetSite = sites[siteId];
                    }
                }
                return workOrders;
            }
        }

        /// <summary>
        /// Null for an unknown BizId.
        /// </summary>
        public WorkOrder GetWorkOrderByBizId(string bizId)
        {
            SQLParameters parameters = new SQLParameters();
            parameters.Add("BIZ_ID", bizId);
            return GetWorkOrdersByQuery("FROM WORK_ORDER WO WHERE WO.BIZ_ID = @BIZ_ID", parameters).FirstOrDefault();
        }

        public List<WorkOrderType> GetWorkOrderTypes()
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                return getWorkOrderTypes(connection);
            }
        }

        /// <summary>
        /// The asset types whose consumed amounts the worker gives when finishing an order of this
        /// type: those that the type's operations affect.
        /// </summary>
        public List<AssetType> GetAssetTypes(WorkOrderType workOrderType)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                List<AssetAffected> assetsAffected = OperationDao.Instance.GetOperationsByType((int)workOrderType.UniqueId, "%", connection)
                    .SelectMany(operation => OperationDao.Instance.GetAssetAffectedByOperation(operation.UniqueId, connection)).ToList();
                return WorkOrderDao.Instance.GetAssetTypes(assetsAffected, connection);
            }
        }

        /// <summary>
        /// Tells the server that the worker has seen and accepted the orders.
        /// </summary>
        public void SendWorkerAck(long workerId, List<string> bizIds)
        {
            ServerChannel.Send("workorder.ack", new { WorkerId = workerId, WorkOrders = bizIds });
        }

        private static List<WorkOrderType> getWorkOrderTypes(IDbConnection connection)
        {
            List<WorkOrderType> types = WorkOrderDao.Instance.GetWorkOrderTypes(connection);
            List<WorkOrderTaskData> taskData = WorkOrderDao.Instance.GetWorkOrderTaskData(connection);
            foreach (WorkOrderType type in types)
            {
                type.TaskData = taskData.Where(data => data.WorkOrderTypeId == type.UniqueId).ToList();
            }
            return types;
        }
    }
}
