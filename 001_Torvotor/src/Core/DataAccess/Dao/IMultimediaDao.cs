/*
 * Declares storing, deleting and reading one multimedia record keyed by a string data id.
 */
using System.Data;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IMultimediaDao
    {
        void InsertMultimediaData(MultimediaData multimediaData, string dataId, IDbConnection connection);
        void DeleteMultimediaData(string dataId, IDbConnection connection);
        MultimediaData GetMultimediaData(string dataId, IDbConnection connection);
    }
}
