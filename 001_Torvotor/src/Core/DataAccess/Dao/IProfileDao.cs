/*
 * Declares reading one profile by either its unique id or its business id.
 */
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IProfileDao
    {
        Profile GetById(long profileId, IDbConnection connection);
        Profile GetByBizId(string bizId, IDbConnection connection);
    }
}
