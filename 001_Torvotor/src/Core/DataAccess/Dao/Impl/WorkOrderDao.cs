/*
 * Reads work orders, work order types, their task-data fields and the asset types behind affected
 * assets from the local database, and sets a work order's status by business id. Every method
 * builds one command on a connection the caller opened and passes in. It fills plain model objects
 * from the reader and disposes the command and reader before returning. Nullable columns go
 * through SQLCommandHelper, so DBNull becomes null. No method here fills a type's TaskData or an
 * order's TargetSite or WorkOrderType; these come back as ids only.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;
using Torvotor.Core.Service.ModelUpdater.Dto;

#endregion

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class WorkOrderDao : IWorkOrderDao
    {
        /// <summary>
        /// The one shared instance; the private constructor keeps others from being made, and the
        /// class holds no state between calls.
        /// </summary>
        private static readonly WorkOrderDao instance = new WorkOrderDao();

        private WorkOrderDao()
        {
        }

        public static WorkOrderDao Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The query is the tail of the select list over WORK_ORDER WO, from its FROM or from
        /// extra columns.
        /// </summary>
        public List<WorkOrder> GetWorkOrders(string query, SQLParameters parameters, IDbConnection connection)
        {
            List<WorkOrder> workOrders = new List<WorkOrder>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                // The reader indexes 0 to 8 below are tied to these nine columns, so columns the
                // caller adds after them are fetched but never read. The text ends in a space, so
                // the caller's tail can start directly with FROM.
                sqlCommand.CommandText = @"SELECT WO.UNIQUE_ID, WO.BIZ_ID, WO.DESCRIPTION, WO.PLANNED_TIME, WO.DESTINATION_ADDRESS,
                    WO.LOCATION_LATITUDE, WO.LOCATION_LONGITUDE, WO.TARGET_SITE_ID, WO.WORK_ORDER_TYPE_ID " + query;
                // This is called in every case, so parameters must not be null even when the tail
                // has no placeholders. Each placeholder in the tail needs a value added under the
                // same name.
                parameters.AddTo(sqlCommand);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        // UNIQUE_ID is read without a null check; the date, the two coordinates,
                        // the site id and the type id become null when their columns are NULL.
                        workOrders.Add(new WorkOrder
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            Description = SQLCommandHelper.StringValue(reader, 2),
                            PlannedTime = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                            DestinationAddress = SQLCommandHelper.StringValue(reader, 4),
                            LocationLatitude = reader.IsDBNull(5) ? (double?)null : reader.GetDouble(5),
                            LocationLongitude = reader.IsDBNull(6) ? (double?)null : reader.GetDouble(6),
                            TargetSiteId = SQLCommandHelper.LongValue(reader, 7),
                            WorkOrderTypeId = SQLCommandHelper.LongValue(reader, 8)
                        });
                    }
                }
            }
            return workOrders;
        }

        /// <summary>
        /// Returns all types sorted by caption; TaskData stays empty, and MinTime is null when the
        /// column is NULL.
        /// </summary>
        public List<WorkOrderType> GetWorkOrderTypes(IDbConnection connection)
        {
            List<WorkOrderType> types = new List<WorkOrderType>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = "SELECT UNIQUE_ID, BIZ_ID, CAPTION, MIN_TIME FROM WORK_ORDER_TYPE ORDER BY CAPTION";
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        types.Add(new WorkOrderType
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            Caption = SQLCommandHelper.StringValue(reader, 2),
                            MinTime = reader.IsDBNull(3) ? (int?)null : reader.GetInt32(3)
                        });
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Returns all task-data fields of every type, ordered by id; each keeps its
        /// WorkOrderTypeId so the fields can be grouped under their type.
        /// </summary>
        public List<WorkOrderTaskData> GetWorkOrderTaskData(IDbConnection connection)
        {
            List<WorkOrderTaskData> taskData = new List<WorkOrderTaskData>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = @"SELECT UNIQUE_ID, BIZ_ID, WORK_ORDER_TYPE_ID, CAPTION, TASK_DATA_TYPE, REQUIRED
                    FROM WORK_ORDER_TASK_DATA ORDER BY UNIQUE_ID";
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        // Both enums are parsed ignoring case, so stored "DATETIME" or "datetime"
                        // gives Datetime and "YES" gives Yes. Text that names no member makes
                        // Enum.Parse throw ArgumentException, which ends the read with no list
                        // returned.
                        taskData.Add(new WorkOrderTaskData
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            WorkOrderTypeId = reader.GetInt64(2),
                            Caption = SQLCommandHelper.StringValue(reader, 3),
                            TaskDataType = (WorkOrderTaskDataType)Enum.Parse(typeof(WorkOrderTaskDataType), reader.GetString(4), true),
                            Required = (RequiredType)Enum.Parse(typeof(RequiredType), reader.GetString(5), true)
                        });
                    }
                }
            }
            return taskData;
        }

        /// <summary>
        /// The asset types that the affected entries name, directly or through their group, each
        /// with its group (a type without one is its own group) and dynamic properties.
        /// </summary>
        public List<AssetType> GetAssetTypes(List<AssetAffected> assetsAffected, IDbConnection connection)
        {
            // Keyed by type id, so a type reached through several affected entries, or over
            // several property rows, is built once.
            Dictionary<long, AssetType> types = new Dictionary<long, AssetType>();
            // Keyed by group id, so all types of one group share one GroupAssetType object.
            Dictionary<long, GroupAssetType> groups = new Dictionary<long, GroupAssetType>();
            // Runs one query per entry; an empty list gives an empty result.
            foreach (AssetAffected assetAffected in assetsAffected)
            {
                using (IDbCommand sqlCommand = connection.CreateCommand())
                {
                    sqlCommand.CommandText = @"SELECT AT.UNIQUE_ID, AT.BIZ_ID, AT.CAPTION, GAT.UNIQUE_ID, GAT.CAPTION, DP.NAME, DP.VALUE
                        FROM ASSET_TYPE AT
                        LEFT JOIN GROUP_ASSET_TYPE GAT ON GAT.UNIQUE_ID = AT.GROUP_ASSET_TYPE_ID
                        LEFT JOIN DYNAMIC_PROPERTY DP ON DP.EUID_HASH = AT.EUID_HASH
                        WHERE AT.UNIQUE_ID = @ASSET_TYPE_ID OR AT.GROUP_ASSET_TYPE_ID = @GROUP_ASSET_TYPE_ID";
                    // A null id is sent as DBNull, and a comparison with NULL matches nothing. So
                    // an entry with only a group id finds all types of that group, one with only a
                    // type id finds that type, and one with neither finds none.
                    SQLCommandHelper.InsertParameter(sqlCommand, "@ASSET_TYPE_ID", assetAffected.AssetTypeId, DbType.Int64);
                    SQLCommandHelper.InsertParameter(sqlCommand, "@GROUP_ASSET_TYPE_ID", assetAffected.GroupAssetTypeId, DbType.Int64);
                    using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                    {
                        while (reader.Read())
                        {
                            AssetType type;
                            // The LEFT JOIN on DYNAMIC_PROPERTY yields one row per property, so
                            // only a type's first row builds it and its group; later rows only add
                            // properties.
                            if (!types.TryGetValue(reader.GetInt64(0), out type))
                            {
                                type = types[reader.GetInt64(0)] = new AssetType
                                {
                                    UniqueId = reader.GetInt64(0),
                                    BizId = SQLCommandHelper.StringValue(reader, 1),
                                    Caption = SQLCommandHelper.StringValue(reader, 2)
                                };
                                // A type with no group becomes its own group: type 12 gets group
                                // id -12 and, below, its own caption, so it sorts among the groups
                                // by that caption.
                                long groupId = reader.IsDBNull(3) ? -type.UniqueId : reader.GetInt64(3);
                                if (!groups.ContainsKey(groupId))
                                {
                                    groups[groupId] = new GroupAssetType { UniqueId = groupId, Caption = reader.IsDBNull(3) ? type.Caption : SQLCommandHelper.StringValue(reader, 4) };
                                }
                                type.GroupAssetType = groups[groupId];
                            }
                            // A type without properties still comes back as one row with a NULL
                            // name, which adds nothing; when a name is seen twice, the later value
                            // is kept.
                            if (!reader.IsDBNull(5))
                            {
                                type.DynamicProperties[reader.GetString(5)] = new DynamicData { Name = reader.GetString(5), Value = SQLCommandHelper.StringValue(reader, 6) };
                            }
                        }
                    }
                }
            }
            // Sorted by group caption, then type caption: group "Meters" with "Gas" and "Water"
            // comes before group "Valves".
            return types.Values.OrderBy(type => type.GroupAssetType.Caption).ThenBy(type => type.Caption).ToList();
        }

        /// <summary>
        /// Returns the rows changed, 0 when no work order has the BizId; the status text is stored
        /// as given.
        /// </summary>
        public int UpdateStatus(string bizId, string status, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = "UPDATE WORK_ORDER SET STATUS = @STATUS WHERE BIZ_ID = @BIZ_ID";
                SQLCommandHelper.InsertParameter(sqlCommand, "@STATUS", status, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@BIZ_ID", bizId, DbType.String);
                return SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
            }
        }
    }
}
