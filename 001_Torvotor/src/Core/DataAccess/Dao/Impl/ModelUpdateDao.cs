/*
 * Applies row changes to whichever table the caller names, building SQL text from caller-supplied
 * table names, column lists, value lists and WHERE clauses and running it through
 * SQLCommandHelper. Writes take an IDbTransaction, so a caller can group inserts, updates, deletes
 * and foreign-key rewrites into one unit; GetCount and GetIdByBizId read on a plain connection.
 * Dynamic properties sit in DYNAMIC_PROPERTY keyed by EUID_HASH, and the DeleteDynamics overloads
 * find those hashes through the owning table, so they only match while the owning rows still
 * exist. The Update*ForeignKeys methods repoint child rows from an old parent id to a new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Dao;
using Torvotor.Core.Service.ModelUpdater.Dto;

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    /// <summary>
    /// Every method builds its own command per call, so the single shared instance keeps no state
    /// between calls.
    /// </summary>
    internal class ModelUpdateDao : IModelUpdateDao
    {
        private static readonly ModelUpdateDao instance = new ModelUpdateDao();

        /// <summary>
        /// The private constructor leaves Instance as the only way to reach the object.
        /// </summary>
        private ModelUpdateDao()
        {
        }

        public static ModelUpdateDao Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The table name is placed into the text as an identifier. The scalar is unboxed straight
        /// to long, so the provider must return COUNT(*) as a 64-bit integer; a boxed Int32 would
        /// make the cast throw InvalidCastException.
        /// </summary>
        public long GetCount(string table, IDbConnection connection)
        {
            long count = 0;
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = String.Format("SELECT COUNT(*) FROM {0} ", table);
                count = (long) SQLCommandHelper.ExecuteScalarSQL(sqlCommand);
            }
            return count;
        }

    
        /// <summary>
        /// columns and values are comma-separated SQL fragments inserted verbatim, so they must
        /// match in count and order and string literals must come already quoted. Example: columns
        /// "BIZ_ID, NAME" with values "'A1', 'Pump'" gives INSERT INTO T ( BIZ_ID, NAME ) VALUES (
        /// 'A1', 'Pump' ).
        /// </summary>
        public void Insert(string table, string columns, string values, IDbTransaction transaction)
        {
            string sql = String.Format("INSERT INTO {0} ( {1} ) VALUES ( {2} )", table, columns, values);
            SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }

        /// <summary>
        /// values is a SET fragment such as "NAME = 'Pump'" and where a condition without the WHERE
        /// keyword; the count reported by SQLCommandHelper is passed back so the caller can see
        /// whether anything matched.
        /// </summary>
        public int Update(string table, string values, string where, IDbTransaction transaction)
        {
            string sql = String.Format("UPDATE {0} SET {1} WHERE {2}", table, values, where);
            return SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }

        /// <summary>
        /// With no WHERE clause, every row of the named table is removed.
        /// </summary>
        public void Delete(string table, IDbTransaction transaction)
        {
            string sql = String.Format("DELETE FROM {0} ", table);
            SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }


        public void Delete(string table, string where, IDbTransaction transaction)
        {
            string sql = String.Format("DELETE FROM {0} WHERE {1}", table, where);
            SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }

        /// <summary>
        /// A null hash is sent as an empty string, so the parameter always carries a value rather
        /// than DB null.
        /// </summary>
        public void DeleteDynamic(string euidHash, IDbTransaction transaction)
        {
            using (IDbCommand sqlCommand = transaction.Connection.CreateCommand())
            {
                sqlCommand.CommandText = "DELETE FROM DYNAMIC_PROPERTY WHERE EUID_HASH = @EUID_HASH";
                sqlCommand.CommandType = CommandType.Text;
                // The command comes from the transaction's connection but is not bound to the
                // transaction until this assignment, so without it the delete would run outside
                // the caller's unit of work.
                sqlCommand.Transaction = transaction;
                SQLCommandHelper.InsertParameter(sqlCommand, "@EUID_HASH", euidHash ?? String.Empty, DbType.String);
                SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
            }
        }


        /// <summary>
        /// Parsea una lista de DynamicData al query de insert
        /// App01-399
        /// </summary>
        public void InsertDynamic(string euidHash, List<DynamicData> dynamics, IDbTransaction transaction)
        {
            // One INSERT per element, each inside the transaction. ParseForInsert must return the
            // six values in the listed column order, already formatted as SQL literals. An empty
            // list executes nothing, and a null list throws NullReferenceException at the foreach.
            foreach (DynamicData dyn in dynamics)
            {
                string sql = String.Format("INSERT INTO DYNAMIC_PROPERTY (UNIQUE_ID, EUID_HASH, PARENT_ID, HAS_CHILDREN, NAME, VALUE) VALUES ( {0} )", dyn.ParseForInsert(euidHash));
                SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
            }
        }

        /// <summary>
        /// The table name is concatenated while bizId goes in as a parameter. Only the first row is
        /// read, so with duplicate BIZ_IDs the id that comes back is whichever row the database
        /// returns first; null means no match. The reader is closed in finally even if Read or
        /// GetInt64 throws.
        /// </summary>
        public long? GetIdByBizId(string table, string bizId, IDbConnection connection)
        {
            long? uniqueId = null;
            IDataReader reader = null;
            try
            {
                using (IDbCommand sqlCommand = connection.CreateCommand())
                {
                    string sql = "SELECT UNIQUE_ID FROM " + table + " WHERE BIZ_ID =@BIZ_ID ";
                    sqlCommand.CommandText = sql;
                    sqlCommand.CommandType = CommandType.Text;
                    SQLCommandHelper.InsertParameter(sqlCommand, "@BIZ_ID", bizId, DbType.String);
                    reader = SQLCommandHelper.ExecuteQuery(sqlCommand);
                    if (reader.Read())
                    {
                        // GetInt64 expects UNIQUE_ID to be a non-null integer column.
                        uniqueId = reader.GetInt64(0);
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return uniqueId;
        }

        public int UpdateById(string table, string values, long uniqueId, IDbTransaction transaction)
        {
            // uniqueId is written as a numeric literal. Example: table ASSET, values "NAME = 'X'",
            // id 42 gives UPDATE ASSET SET NAME = 'X' WHERE UNIQUE_ID = 42.
            string sql = String.Format("UPDATE {0} SET {1} WHERE UNIQUE_ID = {2}", table, values, uniqueId);
            return SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }

        public void DeleteDynamics(string table, IDbTransaction transaction)
        {
            // Removes the dynamic properties of every row in the table; DISTINCT collapses rows
            // that share a hash.
            string sql = String.Format("DELETE FROM DYNAMIC_PROPERTY WHERE EUID_HASH IN (SELECT DISTINCT EUID_HASH FROM {0} )", table);
            SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }

        public void DeleteDynamics(string table, long uniqueId, IDbTransaction transaction)
        {
            // If no row has that id, the subquery yields NULL; "= NULL" is never true in SQL, so
            // nothing is deleted.
            string sql = String.Format("DELETE FROM DYNAMIC_PROPERTY WHERE EUID_HASH = (SELECT DISTINCT EUID_HASH FROM {0} WHERE UNIQUE_ID = {1})", table, uniqueId);
            SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }

		public void UpdateCustomerForeignKeys(long oldId, long newId, IDbTransaction transaction)
		{
			// Example: oldId 5, newId 120 gives UPDATE SITE SET CUSTOMER_ID = 120 WHERE
			// CUSTOMER_ID = 5, moving every site of customer 5 to 120.
			string sql = String.Format("UPDATE SITE SET CUSTOMER_ID = {0} WHERE CUSTOMER_ID = {1}", newId, oldId);
			SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
		}
		
		public void UpdateSiteForeignKeys(long oldId, long newId, IDbTransaction transaction)
		{
			// Same rewrite for installations hanging off a site.
			string sql = String.Format("UPDATE INSTALLATION SET SITE_ID = {0} WHERE SITE_ID = {1}", newId, oldId);
			SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
		}

        public void UpdateWorkOrderForeignKeys(long oldId, long newId, IDbTransaction transaction)
        {
            // Same rewrite for route orders hanging off a work order.
            string sql = String.Format("UPDATE ROUTE_ORDERS SET WORK_ORDER_ID = {0} WHERE WORK_ORDER_ID = {1}", newId, oldId);
            SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
        }


        public void UpdateInstallationForeignKeys(long oldId, long newId, IDbTransaction transaction)
		{
			/*Cambio para que se pueda aplicar desasignacion desde el servidor
	        ya que se puede enviar al servidor una desasignacion, despues se crea un establecimiento
	        con el mismo id y por lo cual la actualización puede duplicar la clave en dos registros de la tabla de asignaciones*/
	        try{
		        string sql = String.Format(@"UPDATE INSTALLATION_ASSET SET INSTALLATION_ID = {0} WHERE INSTALLATION_ID = {1}", newId, oldId);
		        SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
	        }catch(Exception ex){
		        ApplicationLogging.LogInfo("ModelUpdateDao :: Error updating INSTALLATION foreign key in INSTALLATION_ASSET. Previous id: {0}, actual id: {1}. Error: {2}", oldId, newId, ex);
	        }

			// No catch around this statement, so its failure propagates to the caller.
			string sql2 = String.Format(@"UPDATE BULK_ASSET SET INSTALLATION_ID = {0} WHERE INSTALLATION_ID = {1}", newId, oldId);
			SQLCommandHelper.ExecuteNoQuerySQL(sql2, transaction);
		}
		
		public void UpdateAssetForeignKeys(long oldId, long newId, IDbTransaction transaction)
		{
	        // Only INSTALLATION_ASSET holds this key here; as above, a failure is logged and
	        // swallowed rather than thrown.
	        try{
		        string sql = String.Format(@"UPDATE INSTALLATION_ASSET SET ASSET_ID = {0} WHERE ASSET_ID = {1}", newId, oldId);
		        SQLCommandHelper.ExecuteNoQuerySQL(sql, transaction);
	        }catch(Exception ex){
		        ApplicationLogging.LogInfo("ModelUpdateDao :: Error updating ASSET foreign key in INSTALLATION_ASSET. Previous id: {0}, actual id: {1}. Error: {2}", oldId, newId, ex);
	        }
		}

		/// <summary>
		/// Runs the caller's SQL text unchanged inside the transaction.
		/// </summary>
		public void ExecuteOrphanQuery(string query, IDbTransaction transaction)
		{
			SQLCommandHelper.ExecuteNoQuerySQL(query, transaction);
		}

    }
}
