/*
 * Writes a batch of server rows into the local tables inside one transaction that is committed
 * only after every update has run, so an exception before the commit leaves the transaction
 * uncommitted. Each row's local UNIQUE_ID is resolved first. Deletes use that id, and other rows
 * are updated by it or inserted when none is found.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.Service.ModelUpdater.Dto;

#endregion

namespace Torvotor.Core.Service.ModelUpdater
{
    /// <summary>
    /// Applies the server's model updates in one transaction through ModelUpdateDao: a row is
    /// updated, inserted when missing, or deleted, found by its BIZ_ID (or its UNIQUE_ID).
    /// </summary>
    public class ModelUpdaterService
    {
        private static readonly ModelUpdaterService instance = new ModelUpdaterService();

        private ModelUpdaterService()
        {
        }

        public static ModelUpdaterService Instance
        {
            get { return instance; }
        }

        public void ApplyModelUpdates(List<ModelUpdate> updates)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                foreach (ModelUpdate update in updates)
                {
                    string table = update.Table;
                    string bizId;
                    // A row carrying BIZ_ID 'WO-7' is looked up by that BizId in its table. A row
                    // carrying only UNIQUE_ID "42" uses 42 directly, whether or not that row
                    // exists locally.
                    long? uniqueId = update.Values.TryGetValue("BIZ_ID", out bizId)
                        ? ModelUpdateDao.Instance.GetIdByBizId(table, bizId, connection)
                        : long.Parse(update.Values["UNIQUE_ID"], CultureInfo.InvariantCulture);
                    if (update.Deleted)
                    {
                        // A delete for a row that is not stored locally does nothing.
                        if (uniqueId.HasValue)
                        {
                            ModelUpdateDao.Instance.Delete(table, "UNIQUE_ID = " + uniqueId.Value, transaction);
                        }
                    }
                    else if (!uniqueId.HasValue || ModelUpdateDao.Instance.UpdateById(table,
                        String.Join(", ", update.Values.Select(v => v.Key + " = " + literal(v.Value))), uniqueId.Value, transaction) == 0)
                    {
                        // This is reached when the BizId is unknown locally or the update changed
                        // no row, and the insert writes every column sent.
                        ModelUpdateDao.Instance.Insert(table, String.Join(", ", update.Values.Keys),
                            String.Join(", ", update.Values.Values.Select(literal)), transaction);
                    }
                }
                transaction.Commit();
            }
            ApplicationLogging.LogInfo("ModelUpdaterService :: {0} model updates applied", updates.Count);
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles any quote inside, so it's becomes 'it''s',
        /// while null becomes the bare word NULL.
        /// </summary>
        private static string literal(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }
    }
}
