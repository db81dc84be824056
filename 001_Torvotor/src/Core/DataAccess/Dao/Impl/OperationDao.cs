/*
 * Reads operations and the rules that say which assets they affect. Each public query fills a
 * parameterized command and hands it to getOperations or getAssetAffected. These open a reader,
 * close it in finally, and call the load*List helpers, which map each row by column position
 * through loadOperation or loadAssetAffected. loadOperation expects eleven columns in the order
 * UNIQUE_ID, BIZ_ID, EUID_HASH, DESCRIPTION, CAPTION, OPERATION_TYPE, BLOCKING, MIN_TIME,
 * FORCE_TIME, ASK_ASSET_AFFECTED, ASSET_AFFECTED_MANDATORY, so every operation query has to return
 * them in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class OperationDao : IOperationDao
    {
        private static readonly OperationDao instance = new OperationDao();

        private OperationDao()
        {
        }

        public static OperationDao Instance
        {
            get { return instance; }
        }

        #region IOperationDao Members

        /// <summary>
        /// UNIQUE_ID, BIZ_ID, OPERATION_TYPE and BLOCKING are read without a null check, so a NULL
        /// in any of them makes the typed getter throw. Every other column is checked with
        /// IsDBNull, and when it is NULL the property keeps whatever Operation initialises it to.
        /// </summary>
        private Operation loadOperation(IDataReader dataReader)
        {
            Operation operation = new Operation();
            operation.UniqueId = dataReader.GetInt64(0);
            operation.BizId = dataReader.GetString(1);
            if (!dataReader.IsDBNull(2))
            {
                operation.EuidHash = dataReader.GetString(2);
            }
            if (!dataReader.IsDBNull(3))
            {
                operation.Description = dataReader.GetString(3);
            }
            if (!dataReader.IsDBNull(4))
            {
                operation.Caption = dataReader.GetString(4);
            }
            operation.OperationType = dataReader.GetInt32(5);
            operation.Blocking = dataReader.GetBoolean(6);
            if (!dataReader.IsDBNull(7))
            {
                operation.MinTime = dataReader.GetInt32(7);
            }
            if (!dataReader.IsDBNull(8))
            {
                operation.ForceTime = dataReader.GetBoolean(8);
            }
            if (!dataReader.IsDBNull(9))
            {
                operation.AskAssetAffected = dataReader.GetBoolean(9);
            }
            if (!dataReader.IsDBNull(10))
            {
                operation.AssetAffectedMandatory = dataReader.GetBoolean(10);
            }

            return operation;
        }

        /// <summary>
        /// The group and asset type ids are each null-checked, so a rule may fill only one of them;
        /// BIZ_ID goes through SQLCommandHelper.StringValue.
        /// </summary>
        private AssetAffected loadAssetAffected(IDataReader dataReader)
        {
            AssetAffected assetAffected = new AssetAffected();
            assetAffected.UniqueId = dataReader.GetInt64(0);
            assetAffected.BizId = SQLCommandHelper.StringValue(dataReader, 1);
            assetAffected.OperationId = dataReader.GetInt64(2);
            if (!dataReader.IsDBNull(3))
            {
                assetAffected.GroupAssetTypeId = dataReader.GetInt64(3);
            }
            if (!dataReader.IsDBNull(4))
            {
                assetAffected.AssetTypeId = dataReader.GetInt64(4);
            }
            return assetAffected;
        }

        /// <summary>
        /// Calls Read until it returns false, so the reader must be positioned before its first
        /// row; no rows gives an empty list.
        /// </summary>
        private List<Operation> loadOperationList(IDataReader dataReader)
        {
            List<Operation> operationList = new List<Operation>();
            while (dataReader.Read())
            {
                operationList.Add(loadOperation(dataReader));
            }
            return operationList;
        }

        private List<AssetAffected> loadAssetAffectedList(IDataReader dataReader)
        {
            List<AssetAffected> assetAffectedList = new List<AssetAffected>();
            while (dataReader.Read())
            {
                assetAffectedList.Add(loadAssetAffected(dataReader));
            }
            return assetAffectedList;
        }

        /// <summary>
        /// The reader is closed in finally even when mapping throws, and the command's disposal
        /// stays with the caller's using block.
        /// </summary>
        private List<Operation> getOperations(IDbCommand sql)
        {
            List<Operation> operationList;
            IDataReader reader = null;
            try
            {
                reader = SQLCommandHelper.ExecuteQuery(sql);
                operationList = loadOperationList(reader);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return operationList;
        }

        /// <summary>
        /// Same pattern as getOperations, but for rule rows.
        /// </summary>
        private List<AssetAffected> getAssetAffected(IDbCommand sql)
        {
            List<AssetAffected> assetAffected;
            IDataReader reader = null;
            try
            {
                reader = SQLCommandHelper.ExecuteQuery(sql);
                assetAffected = loadAssetAffectedList(reader);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return assetAffected;
        }

        /// <summary>
        /// There is no DISTINCT, so an operation is returned once for each DYNAMIC_PROPERTY row
        /// that matches both NAME and VALUE.
        /// </summary>
        public List<Operation> GetByDynamic(string name, string value, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        @"SELECT O.UNIQUE_ID, O.BIZ_ID, O.EUID_HASH, O.DESCRIPTION, O.CAPTION, O.OPERATION_TYPE, 
                        O.BLOCKING, O.MIN_TIME, O.FORCE_TIME, O.ASK_ASSET_AFFECTED, O.ASSET_AFFECTED_MANDATORY 
                        FROM OPERATION AS O, DYNAMIC_PROPERTY AS DP WHERE O.EUID_HASH = DP.EUID_HASH AND 
                             DP.NAME = @NAME AND DP.VALUE = @VALUE";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@NAME", name, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@VALUE", value, DbType.String);
                return getOperations(sqlCommand);
            }
        }

        /// <summary>
        /// UNIQUE_ID should match at most one row; the first mapped operation is returned, or null
        /// when nothing matches.
        /// </summary>
        public Operation GetByUniqueId(long uniqueId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        @"SELECT O.UNIQUE_ID, O.BIZ_ID, O.EUID_HASH, O.DESCRIPTION, O.CAPTION, O.OPERATION_TYPE, O.BLOCKING, O.MIN_TIME, O.FORCE_TIME, O.ASK_ASSET_AFFECTED, O.ASSET_AFFECTED_MANDATORY 
                            FROM OPERATION AS O WHERE O.UNIQUE_ID=@UNIQUE_ID";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@UNIQUE_ID", uniqueId, DbType.Int64);
                List<Operation> operationList = getOperations(sqlCommand);
                if (operationList.Count > 0)
                {
                    return operationList[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns every rule of the operation, in the order the database yields them; an unknown
        /// operation id gives an empty list.
        /// </summary>
        public List<AssetAffected> GetAssetAffectedByOperation(long operationId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        @"SELECT OAA.UNIQUE_ID, OAA.BIZ_ID, OAA.OPERATION_ID, OAA.GROUP_ASSET_TYPE_ID, OAA.ASSET_TYPE_ID 
                      FROM OPERATION_ASSET_AFFECTED AS OAA	                
                      WHERE OAA.OPERATION_ID = @OPERATION_ID ";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@OPERATION_ID", operationId, DbType.Int64);
                return getAssetAffected(sqlCommand);
            }
        }

        /// <summary>
        /// The filter goes to LIKE exactly as given, so the caller supplies any wildcards: "%pump%"
        /// matches captions containing pump, while "pump" matches only that exact caption. SELECT *
        /// leaves the column order to the table definition, which must match loadOperation's
        /// positions.
        /// </summary>
        public List<Operation> GetOperationsByType(Int32 operationType, String filter, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        @"SELECT * FROM OPERATION WHERE OPERATION_TYPE = @OPERATION_TYPE AND CAPTION LIKE @FILTER";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@OPERATION_TYPE", operationType, DbType.Int32);
                SQLCommandHelper.InsertParameter(sqlCommand, "@FILTER", filter, DbType.String);
                return getOperations(sqlCommand);
            }
        }

        /// <summary>
        /// Unlike the overload above, the filter is wrapped in % here. Example: filter "val"
        /// becomes "%val%", so the caption "Check valve" matches when its dynamic property has the
        /// given name and value.
        /// </summary>
        public List<Operation> GetOperationsByType(Int32 operationType, String name, String value, String filter,
                                                   IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText =
                        @"SELECT O.UNIQUE_ID, O.BIZ_ID, O.EUID_HASH, O.DESCRIPTION, 
                                                O.CAPTION, O.OPERATION_TYPE, O.BLOCKING, O.MIN_TIME, 
                                                O.FORCE_TIME, O.ASK_ASSET_AFFECTED, 
                                                O.ASSET_AFFECTED_MANDATORY 
                            FROM OPERATION AS O, DYNAMIC_PROPERTY AS DP 
                            WHERE O.EUID_HASH = DP.EUID_HASH 
                                    AND DP.NAME = @NAME 
                                    AND DP.VALUE = @VALUE 
                                    AND O.OPERATION_TYPE = @OPERATION_TYPE
                                    AND O.CAPTION LIKE @FILTER ";
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@OPERATION_TYPE", operationType, DbType.Int32);
                SQLCommandHelper.InsertParameter(sqlCommand, "@NAME", name, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@VALUE", value, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@FILTER", "%" + filter + "%", DbType.String);
                
                return getOperations(sqlCommand);
            }
        }

        #endregion
    }
}
