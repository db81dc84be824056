/*
 * Declares reading, updating and inserting string settings by key, and reading a named system
 * property.
 */
using System.Data;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface ISettingDao
    {
        string GetSetting(string key, IDbConnection connection);
        int UpdateSetting(string key, string value, IDbConnection connection);
        void InsertSetting(string key, string value, IDbConnection connection);
        string GetSystemProperty(string name, IDbConnection connection);
    }
}
