/*
 * Reads workers from the local database, optionally filtered, and writes back a worker's editable
 * fields, both on a connection the caller opened. Update stores BlockedUntil as invariant text in
 * TimeFormat, and GetWorkers reads it back marked as UTC, so the two sides must agree on format
 * and zone.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

#endregion

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class WorkerDao : IWorkerDao
    {
        /// <summary>
        /// The fields run from year to second with no fraction or zone, so sub-second parts are
        /// lost on write; text in this form sorts in time order.
        /// </summary>
        internal const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly WorkerDao instance = new WorkerDao();

        private WorkerDao()
        {
        }

        public static WorkerDao Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Every worker when the condition is null.
        /// </summary>
        public List<Worker> GetWorkers(string condition, SQLParameters parameters, IDbConnection connection)
        {
            List<Worker> workers = new List<Worker>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                // The condition text goes after WHERE as given, and its @ placeholders take their
                // values from parameters; the list is sorted by name, then surname.
                sqlCommand.CommandText = @"SELECT UNIQUE_ID, BIZ_ID, LOGIN, PASSWORD, NAME, SURE_NAME, EMAIL, CULTURE_CODE, BLOCKED_UNTIL, BLOCKED_REASON
                    FROM WORKER " + (condition == null ? "" : "WHERE " + condition) + " ORDER BY NAME, SURE_NAME";
                // This is called even for a null condition, so parameters must not be null.
                parameters.AddTo(sqlCommand);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        // SpecifyKind marks the stored time as UTC without shifting it.
                        workers.Add(new Worker
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            Login = SQLCommandHelper.StringValue(reader, 2),
                            Password = SQLCommandHelper.StringValue(reader, 3),
                            Name = SQLCommandHelper.StringValue(reader, 4),
                            SureName = SQLCommandHelper.StringValue(reader, 5),
                            Email = SQLCommandHelper.StringValue(reader, 6),
                            CultureCode = SQLCommandHelper.StringValue(reader, 7),
                            BlockedUntil = reader.IsDBNull(8) ? (DateTime?)null : DateTime.SpecifyKind(reader.GetDateTime(8), DateTimeKind.Utc),
                            BlockedReason = SQLCommandHelper.StringValue(reader, 9)
                        });
                    }
                }
            }
            return workers;
        }

        /// <summary>
        /// Overwrites every listed column for the row with this UNIQUE_ID, so null properties clear
        /// their columns; Login and BizId are not written. Returns the rows changed, 0 for an
        /// unknown id.
        /// </summary>
        public int Update(Worker worker, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = @"UPDATE WORKER SET PASSWORD = @PASSWORD, NAME = @NAME, SURE_NAME = @SURE_NAME, EMAIL = @EMAIL,
                    CULTURE_CODE = @CULTURE_CODE, BLOCKED_UNTIL = @BLOCKED_UNTIL, BLOCKED_REASON = @BLOCKED_REASON WHERE UNIQUE_ID = @UNIQUE_ID";
                SQLCommandHelper.InsertParameter(sqlCommand, "@PASSWORD", worker.Password, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@NAME", worker.Name, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@SURE_NAME", worker.SureName, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@EMAIL", worker.Email, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@CULTURE_CODE", worker.CultureCode, DbType.String);
                // The value is formatted as it stands, with no conversion, so it must already be
                // UTC to read back correctly; null clears the block.
                SQLCommandHelper.InsertParameter(sqlCommand, "@BLOCKED_UNTIL",
                    worker.BlockedUntil.HasValue ? worker.BlockedUntil.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) : null, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@BLOCKED_REASON", worker.BlockedReason, DbType.String);
                SQLCommandHelper.InsertParameter(sqlCommand, "@UNIQUE_ID", worker.UniqueId, DbType.Int64);
                return SQLCommandHelper.ExecuteNoQuerySQL(sqlCommand);
            }
        }
    }
}
