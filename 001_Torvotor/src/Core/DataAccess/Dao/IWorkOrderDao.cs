/*
 * Declares reading work orders through a caller-supplied query with parameters, and listing work
 * order types and task data. It also declares updating one order's status by business id.
 */
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IWorkOrderDao
    {
        List<WorkOrder> GetWorkOrders(string query, SQLParameters parameters, IDbConnection connection);
        List<WorkOrderType> GetWorkOrderTypes(IDbConnection connection);
        List<WorkOrderTaskData> GetWorkOrderTaskData(IDbConnection connection);
        int UpdateStatus(string bizId, string status, IDbConnection connection);
    }
}
