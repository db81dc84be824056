/*
 * Lists the assets at one installation that a given operation can affect. An
 * OPERATION_ASSET_AFFECTED row names either one asset type or a whole group of types; the join
 * matches asset types on either, then keeps only assets linked to the installation through
 * INSTALLATION_ASSET. The public method builds the parameterized query, getAssetAffected runs it
 * and closes the reader, and loadAssetAffectedList maps each row by column position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class OperationAssetAffectedDao : IOperationAssetAffectedDao
    {
        private static readonly OperationAssetAffectedDao instance = new OperationAssetAffectedDao();
        private Dictionary<Int64, AssetType> assetTypeList;
        private Dictionary<Int64, GroupAssetType> groupAssetTypeList;

        private OperationAssetAffectedDao()
        {
        }

        public static OperationAssetAffectedDao Instance
        {
            get { return instance; }
        }

        #region IOperationAssetAffectedDao Members

        public List<Asset> GetAssetAffectedByOperationId(long operationId, long installationId, IDbConnection connection)
        {
            assetTypeList = new Dictionary<Int64, AssetType>();
            groupAssetTypeList = new Dictionary<Int64, GroupAssetType>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                // DISTINCT is needed because the OR join lets one asset match several rules; for
                // example, a rule on its type plus a rule on its group would otherwise return it
                // twice.
                sqlCommand.CommandText =
                        @"SELECT DISTINCT ASSET.UNIQUE_ID AS ASSET_ID, ASSET.PARENT_ID, ASSET.BIZ_ID, ASSET.EUID_HASH AS ASSET_HASH, ASSET.SERIAL_NUMBER, ASSET.LEGACY_ELECTRONIC_ID, ASSET.ELECTRONIC_ID,
                        AT.UNIQUE_ID AS ASSET_TYPE_ID 
                        FROM OPERATION_ASSET_AFFECTED OAA
                        INNER JOIN ASSET_TYPE AT ON
                        OAA.ASSET_TYPE_ID = AT.UNIQUE_ID OR OAA.GROUP_ASSET_TYPE_ID = AT.GROUP_ASSET_TYPE_ID
                        INNER JOIN ASSET ON
                        ASSET.TYPE_ID = AT.UNIQUE_ID                        
                        INNER JOIN INSTALLATION_ASSET IA ON
                        IA.ASSET_ID = ASSET.UNIQUE_ID
                        WHERE OAA.OPERATION_ID=@OPERATION_ID AND IA.INSTALLATION_ID = @INSTALLATION_ID "
                        ;
                sqlCommand.CommandType = CommandType.Text;
                SQLCommandHelper.InsertParameter(sqlCommand, "@OPERATION_ID", operationId, DbType.Int64);
                SQLCommandHelper.InsertParameter(sqlCommand, "@INSTALLATION_ID", installationId, DbType.Int64);
                return getAssetAffected(sqlCommand);
            }
        }

        /// <summary>
        /// The reader is closed in finally even if mapping a row throws; an empty result gives an
        /// empty list, not null.
        /// </summary>
        private List<Asset> getAssetAffected(IDbCommand sql)
        {
            List<Asset> assets;
            IDataReader reader = null;
            try
            {
                reader = SQLCommandHelper.ExecuteQuery(sql);
                assets = loadAssetAffectedList(reader);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return assets;
        }

        /// <summary>
        /// Positions follow the SELECT column order, so changing the query means changing these
        /// indexes too.
        /// </summary>
        private List<Asset> loadAssetAffectedList(IDataReader reader)
        {
            var list = new List<Asset>();
            while (reader.Read())
            {
                var asset = new Asset();
                // The asset id here and the type id at index 7 come from join keys, so they are
                // read directly; the remaining columns go through SQLCommandHelper.
                asset.UniqueId = reader.GetInt64(0);
                asset.ParentId = SQLCommandHelper.LongValue(reader, 1);
                asset.BizId = SQLCommandHelper.StringValue(reader, 2);
                asset.EuidHash = SQLCommandHelper.StringValue(reader, 3);
                asset.SerialNumber = SQLCommandHelper.StringValue(reader, 4);
                asset.LegacyElectronicId = SQLCommandHelper.StringValue(reader, 5);
                asset.ElectronicId = SQLCommandHelper.StringValue(reader, 6);
                asset.AssetTypeId = reader.GetInt64(7);
                list.Add(asset);
            }
            return list;
        }

        #endregion
    }
}
