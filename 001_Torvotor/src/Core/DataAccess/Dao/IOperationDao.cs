/*
 * Declares operation lookups: by a dynamic name and value pair, or by unique id. Other lookups go
 * by type with a filter, optionally narrowed by a dynamic name and value. It also declares listing
 * the assets affected by one operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IOperationDao
    {
        List<Operation> GetByDynamic(string name, string value, IDbConnection connection);
        Operation GetByUniqueId(long uniqueId, IDbConnection connection);
        List<AssetAffected> GetAssetAffectedByOperation(long operationId, IDbConnection connection);
        List<Operation> GetOperationsByType(Int32 operationType, String filter, IDbConnection connection);
        List<Operation> GetOperationsByType(Int32 operationType, String name, String value, String filter,
                                            IDbConnection connection);
    }
}
