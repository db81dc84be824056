/*
 * Reads and writes string settings by key, and reads named system properties. The four public
 * methods share two helpers. getValue binds one name into @NAME and returns the first row's first
 * column. execute binds @KEY and @VALUE and returns the affected row count.
 */
#region Using

using System.Data;

#endregion

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    /// <summary>
    /// The app's settings (APP_SETTING) and the database's own properties (SYSTEM_PROPERTY).
    /// </summary>
    internal class SettingDao : ISettingDao
    {
        private static readonly SettingDao instance = new SettingDao();

        private SettingDao()
        {
        }

        public static SettingDao Instance
        {
            get { return instance; }
        }

        public string GetSetting(string key, IDbConnection connection)
        {
            // The setting key is bound through getValue's shared @NAME placeholder.
            return getValue("SELECT VALUE FROM APP_SETTING WHERE KEY = @NAME", key, connection);
        }

        public int UpdateSetting(string key, string value, IDbConnection connection)
        {
            // Returns the affected row count, so 0 tells the caller that the key is not stored
            // yet.
            return execute("UPDATE APP_SETTING SET VALUE = @VALUE WHERE KEY = @KEY", key, value, connection);
        }

        public void InsertSetting(string key, string value, IDbConnection connection)
        {
            execute("INSERT INTO APP_SETTING (KEY, VALUE) VALUES (@KEY, @VALUE)", key, value, connection);
        }

        public string GetSystemProperty(string name, IDbConnection connection)
        {
            return getValue("SELECT VALUE FROM SYSTEM_PROPERTY WHERE NAME = @NAME", name, connection);
        }

        private static string getValue(string sql, string name, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = sql;
                SQLCommandHelper.InsertParameter(sqlCommand, "@NAME", name, DbType.String);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    // No row gives null, and only the first row is read.
                    return reader.Read() ? SQLCommandHelper.StringValue(reader, 0) : null;
                }
            }
        }

        private static int execute(string sql, string key, string value, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = sql;
                // Both placeholders are bound for every statement, matching the key and value in
                // the UPDATE and INSERT texts.
                SQLCommandHelper.InsertParameter(sqlCommand, "@KEY", key, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@VALUE", value, DbType.String);
                return SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
            }
        }
    }
}
