/*
 * Reads one named system property from the local database through SettingDao, on a connection
 * opened and closed within the call.
 */
#region Using

using System.Data;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;

#endregion

namespace Torvotor.Core.Service.Impl
{
    /// <summary>
    /// The local database's own properties, such as mobile.db.version.
    /// </summary>
    public class SystemService
    {
        private static readonly SystemService instance = new SystemService();

        private SystemService()
        {
        }

        public static SystemService Instance
        {
            get { return instance; }
        }

        public string GetProperty(string name)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                // Each call opens its own connection, so reading several properties opens one
                // connection for each.
                return SettingDao.Instance.GetSystemProperty(name, connection);
            }
        }
    }
}
