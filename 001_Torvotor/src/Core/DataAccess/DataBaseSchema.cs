using System.Data;
using System.IO;
using System.Reflection;

namespace Torvotor.Core.DataAccess
{
    /// <summary>
    /// Creates the local database's tables from the schema file that ships with this library.
    /// </summary>
    public static class DataBaseSchema
    {
        public static void Create(IDbConnection connection)
        {
            string schema;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Torvotor.schema.sql"))
            using (StreamReader reader = new StreamReader(stream))
            {
                schema = reader.ReadToEnd();
            }
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = schema;
                command.ExecuteNonQuery();
            }
        }
    }
}
