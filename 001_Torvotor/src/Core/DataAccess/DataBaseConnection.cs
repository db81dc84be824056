using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Torvotor.Core.DataAccess
{
    /// <summary>
    /// The one place that opens the local database: the file that Path names, created with the
    /// schema the first time it is opened. The app sets Path at start.
    /// </summary>
    public static class DataBaseConnection
    {
        private static readonly object sync = new object();

        public static string Path { get; set; }

        public static IDbConnection Open()
        {
            string path = Path;
            if (string.IsNullOrEmpty(path))
            {
                throw new DataBaseException("The database path is not set");
            }
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false };
            SqliteConnection connection = new SqliteConnection(builder.ToString());
            lock (sync)
            {
                bool isNew = !File.Exists(path);
                connection.Open();
                if (isNew)
                {
                    DataBaseSchema.Create(connection);
                }
            }
            return connection;
        }
    }
}
