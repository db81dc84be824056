/*
 * Thin wrappers over IDbCommand execution, plus helpers that add a parameter and read nullable
 * columns. The DAOs create a command, add parameters through InsertParameter, and run it through
 * ExecuteQuery or ExecuteNoQuerySQL. They then map each row with LongValue and StringValue, which
 * turn DBNull into null.
 */
using System;
using System.Data;

namespace Torvotor.Core.DataAccess
{
    /// <summary>
    /// Runs commands and reads nullable columns for the DAOs.
    /// </summary>
    public static class SQLCommandHelper
    {
        public static object ExecuteScalarSQL(IDbCommand command)
        {
            return command.ExecuteScalar();
        }

        /// <summary>
        /// Runs the statement inside the transaction and returns the rows affected.
        /// </summary>
        public static int ExecuteNoQuerySQL(string sql, IDbTransaction transaction)
        {
            // The command uses the transaction's connection and is enlisted in the transaction, so
            // the statement commits or rolls back with it.
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.CommandText = sql;
                command.CommandType = CommandType.Text;
                command.Transaction = transaction;
                return command.ExecuteNonQuery();
            }
        }

        public static int ExecuteNoQuerySQL(IDbCommand command)
        {
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The caller disposes the returned reader, as the DAOs do with using.
        /// </summary>
        public static IDataReader ExecuteQuery(IDbCommand command)
        {
            return command.ExecuteReader();
        }

        /// <summary>
        /// A null value is sent as DBNull.
        /// </summary>
        public static void InsertParameter(IDbCommand command, string name, object value, DbType type)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Returns null for a NULL column, or else the column's 64-bit value.
        /// </summary>
        public static long? LongValue(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return null;
            }
            return reader.GetInt64(index);
        }

        public static string StringValue(IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return null;
            }
            return reader.GetString(index);
        }
    }
}
