/*
 * Runs arbitrary SQL text from the caller. ExecuteQuery turns every result row into a dictionary
 * keyed by column name and collects the rows in a list. UpdateQuery runs a non-query inside the
 * given transaction and returns the count that SQLCommandHelper reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvotor.Common.Logging;

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class QuerySqlDao : IQuerySqlDao
    {
        private static readonly QuerySqlDao instance = new QuerySqlDao();

        private QuerySqlDao()
        {
        }

        public static QuerySqlDao Instance
        {
            get { return instance; }
        }

        #region IQuerySqlDao Members

        public List<Dictionary<String, Object>> ExecuteQuery(String query, IDbConnection connection)
        {
            List<Dictionary<String, Object>> resultListDictionary = new List<Dictionary<String, Object>>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = query;
                sqlCommand.CommandType = CommandType.Text;
                // Unlike the other DAOs, this calls ExecuteReader directly and lets the using
                // block dispose the reader.
                using (IDataReader reader = sqlCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Dictionary<String, Object> resultDictionary = new Dictionary<String, Object>();

                        // Keys are the names reported by the reader. A result with two columns of
                        // the same name, such as two unaliased UNIQUE_ID columns from a join,
                        // makes Dictionary.Add throw ArgumentException on the second one.
                        for (Int32 i = 0; i < reader.FieldCount; i++)
                        {
                            // DBNull is stored as a plain null, so callers can test for null
                            // instead of checking for DBNull.Value.
                            if (reader.IsDBNull(i))
                            {
                                resultDictionary.Add(reader.GetName(i), null);
                            }
                            else
                            {
                                resultDictionary.Add(reader.GetName(i), reader.GetValue(i));
                            }
                        }

                        resultListDictionary.Add(resultDictionary);
                    }
                }
            }
            return resultListDictionary;
        }

        public Int32 UpdateQuery(String query, IDbTransaction transaction)
        {
            int rowsAffected = 0;
            using (IDbCommand sqlCommand = transaction.Connection.CreateCommand())
            {
                sqlCommand.CommandText = query;
                sqlCommand.CommandType = CommandType.Text;
                // Binding the transaction makes the statement part of the caller's unit of work,
                // so a later rollback undoes it.
                sqlCommand.Transaction = transaction;
                rowsAffected = SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
            }

            return rowsAffected;
        }

        #endregion
    }
}
