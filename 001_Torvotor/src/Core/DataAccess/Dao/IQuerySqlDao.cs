/*
 * Declares running raw SQL: a query returning rows as string-keyed dictionaries, and an update
 * returning an integer.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface IQuerySqlDao
    {
        List<Dictionary<String, Object>> ExecuteQuery(String query, IDbConnection connection);
        Int32 UpdateQuery(String query, IDbTransaction transaction);
    }
}
