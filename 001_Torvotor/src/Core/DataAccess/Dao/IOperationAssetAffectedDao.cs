/*
 * Declares listing the assets that an operation affects within one installation.
 */
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IOperationAssetAffectedDao
    {
        List<Asset> GetAssetAffectedByOperationId(long operationId, long installationId, IDbConnection connection);
    }
}
