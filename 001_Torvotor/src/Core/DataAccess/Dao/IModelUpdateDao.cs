/*
 * Declares the table-level writes behind a model update. These cover counting, inserting, updating
 * and deleting rows given as table names and SQL text fragments. They also replace dynamic data
 * keyed by a hash, look ids up by business id, and move foreign keys from an old id to a new one
 * for each entity kind. Every write takes a transaction, so a caller can group the writes and roll
 * them back together. Only the reads take a bare connection.
 */
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.Service.ModelUpdater.Dto;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IModelUpdateDao
    {
        long GetCount(string table, IDbConnection connection);
        void Insert(string table, string columns, string values, IDbTransaction transaction);
        int Update(string table, string values, string where, IDbTransaction transaction);
        void Delete(string table, IDbTransaction transaction);
        void Delete(string table, string where, IDbTransaction transaction);
        void DeleteDynamic(string euidHash, IDbTransaction transaction);
        void InsertDynamic(string euidHash, List<DynamicData> dynamics, IDbTransaction transaction);
        long? GetIdByBizId(string table, string bizId, IDbConnection connection);
        int UpdateById(string table, string values, long uniqueId, IDbTransaction transaction);
        void DeleteDynamics(string table, IDbTransaction transaction);
        void DeleteDynamics(string table, long uniqueId, IDbTransaction transaction);
        void UpdateCustomerForeignKeys(long oldId, long newId, IDbTransaction transaction);
        void UpdateSiteForeignKeys(long oldId, long newId, IDbTransaction transaction);
        void UpdateWorkOrderForeignKeys(long oldId, long newId, IDbTransaction transaction);
        void UpdateInstallationForeignKeys(long oldId, long newId, IDbTransaction transaction);
        void UpdateAssetForeignKeys(long oldId, long newId, IDbTransaction transaction);
        void ExecuteOrphanQuery(string query, IDbTransaction transaction);
    }
}
