/*
 * Exercises the data access objects directly on a private SQLite file. The constructor opens a
 * Microsoft.Data.Sqlite connection and builds the schema with DataBaseSchema.Create. Tests seed
 * rows with raw SQL through execute and check single values with scalar. The DAO singletons are
 * passed the open connection for reads, or a transaction begun and committed on that connection
 * for writes. Dispose closes the connection, clears the pools and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Torvotor.Copernico;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.ModelUpdater.Dto;
using Xunit;

namespace Torvotor.Tests.Library
{
    public class DaoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own database file.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "torvotor-dao-" + Guid.NewGuid() + ".db");
        readonly SqliteConnection connection;

        public DaoTests()
        {
            connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            DataBaseSchema.Create(connection);
        }

        public void Dispose()
        {
            connection.Dispose();
            // Clearing the pools lets go of any pooled handle to the file, so the delete that
            // follows can remove it.
            SqliteConnection.ClearAllPools();
            File.Delete(file);
        }

        void execute(string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        object scalar(string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void ModelUpdateDaoAppliesRowsDynamicsAndForeignKeys()
        {
            ModelUpdateDao dao = ModelUpdateDao.Instance;
            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                // Negative ids act as temporary keys that are later moved to real ones.
                dao.Insert("SITE", "UNIQUE_ID, BIZ_ID, EUID_HASH", "-1, 'S1', 'h1'", transaction);
                dao.Insert("SITE", "UNIQUE_ID, BIZ_ID, EUID_HASH", "-2, 'S2', 'h2'", transaction);
                dao.Insert("INSTALLATION", "UNIQUE_ID, BIZ_ID, SITE_ID", "-5, 'I1', -1", transaction);
                // Update takes the SET text, then the WHERE text, and returns the number of rows
                // changed.
                Assert.Equal(1, dao.Update("SITE", "BIZ_ID = 'S1b'", "BIZ_ID = 'S1'", transaction));
                // Moves S1b from id -1 to id 10, the id the checks below expect.
                Assert.Equal(1, dao.UpdateById("SITE", "UNIQUE_ID = 10", -1, transaction));
                // Repoints rows that referred to site -1, such as installation I1, to site 10.
                dao.UpdateSiteForeignKeys(-1, 10, transaction);
                dao.Delete("SITE", "UNIQUE_ID = -2", transaction);
                // The dynamics hang on site S1b through its EUID hash h1. The apostrophe in the
                // value checks that quoting survives the insert, and the second row has a parent
                // and a null value.
                dao.InsertDynamic("h1", new List<DynamicData>
                {
                    new DynamicData { UniqueId = 1, Name = "color", Value = "O'Neil red" },
                    new DynamicData { UniqueId = 2, ParentId = 1, HasChildren = false, Name = "tone", Value = null }
                }, transaction);
                transaction.Commit();
            }
            // Only S1b remains after S2 was deleted, and a business id with no row gives null.
            Assert.Equal(1L, dao.GetCount("SITE", connection));
            Assert.Equal(10L, dao.GetIdByBizId("SITE", "S1b", connection));
            Assert.Null(dao.GetIdByBizId("SITE", "unknown", connection));
            Assert.Equal(10L, scalar("SELECT SITE_ID FROM INSTALLATION"));
            Assert.Equal("O'Neil red", scalar("SELECT VALUE FROM DYNAMIC_PROPERTY WHERE NAME = 'color'"));

            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                dao.Insert("SITE", "UNIQUE_ID, BIZ_ID, EUID_HASH", "11, 'S3', 'h3'", transaction);
                dao.InsertDynamic("h3", new List<DynamicData> { new DynamicData { UniqueId = 3, Name = "size", Value = "L" } }, transaction);
                // Removes the dynamics of site 10 only, so h1's rows go while h3's "size" stays.
                dao.DeleteDynamics("SITE", 10, transaction);
                transaction.Commit();
            }
            Assert.Equal("size", scalar("SELECT NAME FROM DYNAMIC_PROPERTY"));

            // Every site's hash goes, not only the first one's.
            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                // Without an id, the dynamics of all sites are removed; Delete without a condition
                // then empties SITE.
                dao.DeleteDynamics("SITE", transaction);
                dao.Delete("SITE", transaction);
                transaction.Commit();
            }
            Assert.Equal(0L, dao.GetCount("DYNAMIC_PROPERTY", connection));
            Assert.Equal(0L, dao.GetCount("SITE", connection));
        }

        [Fact]
        public void ModelUpdateDaoMovesInstallationAndAssetKeys()
        {
            // The values are positional. INSTALLATION_ASSET takes the installation id then the
            // asset id, BULK_ASSET refers to installation -5, and the route order refers to work
            // order -3.
            execute("INSERT INTO INSTALLATION_ASSET VALUES (-5, -7); INSERT INTO BULK_ASSET VALUES (1, -5);" +
                    "INSERT INTO ROUTE_ORDERS (UNIQUE_ID, WORK_ORDER_ID) VALUES (1, -3)");
            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                // Each call moves one temporary negative key to its real value in the tables that
                // refer to it.
                ModelUpdateDao.Instance.UpdateInstallationForeignKeys(-5, 5, transaction);
                ModelUpdateDao.Instance.UpdateAssetForeignKeys(-7, 7, transaction);
                ModelUpdateDao.Instance.UpdateWorkOrderForeignKeys(-3, 3, transaction);
                transaction.Commit();
            }
            Assert.Equal(1L, scalar("SELECT COUNT(*) FROM INSTALLATION_ASSET WHERE INSTALLATION_ID = 5 AND ASSET_ID = 7"));
            Assert.Equal(5L, scalar("SELECT INSTALLATION_ID FROM BULK_ASSET"));
            Assert.Equal(3L, scalar("SELECT WORK_ORDER_ID FROM ROUTE_ORDERS"));
        }

        [Fact]
        public void MultimediaDaoKeepsReadsAndDeletesData()
        {
            byte[] bytes = { 1, 2, 3, 4, 5 };
            // The data is stored under the key "WO1-0" with its MIME type and connection type.
            MultimediaDao.Instance.InsertMultimediaData(new MultimediaData("image/png", new MemoryStream(bytes), ConnectionType.MMS), "WO1-0", connection);

            MultimediaData read = MultimediaDao.Instance.GetMultimediaData("WO1-0", connection);
            Assert.Equal("image/png", read.MimeType);
            Assert.Equal(ConnectionType.MMS, read.ConnectionType);
            // The data comes back as a MemoryStream holding the same bytes.
            Assert.Equal(bytes, ((MemoryStream)read.Data).ToArray());

            MultimediaDao.Instance.DeleteMultimediaData("WO1-0", connection);
            Assert.Null(MultimediaDao.Instance.GetMultimediaData("WO1-0", connection));
            // Reading a missing key gives null, but deleting one raises DataBaseException.
            Assert.Throws<DataBaseException>(() => MultimediaDao.Instance.DeleteMultimediaData("WO1-0", connection));
        }

        [Fact]
        public void OperationDaosReadOperationsAndAffectedAssets()
        {
            execute(@"INSERT INTO OPERATION VALUES (1, 'OP1', 'oh1', 'Replace', 'Replace pump', 2, 1, 15, NULL, 1, 0);
                      INSERT INTO OPERATION VALUES (2, 'OP2', 'oh2', NULL, 'Clean filter', 2, 0, NULL, 1, NULL, NULL);
                      INSERT INTO DYNAMIC_PROPERTY (UNIQUE_ID, EUID_HASH, NAME, VALUE) VALUES (1, 'oh1', 'family', 'pumps');
                      INSERT INTO OPERATION_ASSET_AFFECTED VALUES (1, 'AA1', 1, NULL, 4), (2, NULL, 1, 9, NULL);
                      INSERT INTO ASSET_TYPE (UNIQUE_ID, GROUP_ASSET_TYPE_ID) VALUES (4, NULL), (6, 9);
                      INSERT INTO ASSET VALUES (20, NULL, 'A20', 'ah20', 'SN20', NULL, 'E20', 4), (21, 20, 'A21', NULL, 'SN21', 'L21', NULL, 6),
                                               (22, NULL, 'A22', NULL, NULL, NULL, NULL, 4);
                      INSERT INTO INSTALLATION_ASSET VALUES (5, 20), (5, 21), (6, 22);");
            OperationDao dao = OperationDao.Instance;

            // OP1 is found because its hash oh1 owns the dynamic property family=pumps.
            Operation pump = dao.GetByDynamic("family", "pumps", connection).Single();
            Assert.Equal("Replace pump", pump.Caption);
            Assert.Equal(15, pump.MinTime);
            Assert.True(pump.Blocking && pump.AskAssetAffected && !pump.AssetAffectedMandatory);
            Operation filter = dao.GetByUniqueId(2, connection);
            Assert.Null(filter.Description);
            Assert.True(filter.ForceTime);
            // An unknown id gives null instead of throwing.
            Assert.Null(dao.GetByUniqueId(99, connection));
            // "Clean%" is used as a LIKE pattern and matches only OP2's caption among type 2
            // operations.
            Assert.Equal(new[] { "OP2" }, dao.GetOperationsByType(2, "Clean%", connection).Select(o => o.BizId));
            // Both filters must hold. "pump" matches OP1, which has family=pumps. "filter" matches
            // only OP2, which lacks that dynamic, so the list below is empty.
            Assert.Single(dao.GetOperationsByType(2, "family", "pumps", "pump", connection));
            Assert.Empty(dao.GetOperationsByType(2, "family", "pumps", "filter", connection));

            // The affected rows of operation 1 come back in stored order: one names asset type 4,
            // the other group asset type 9 and no business id.
            List<AssetAffected> affected = dao.GetAssetAffectedByOperation(1, connection);
            Assert.Equal(4L, affected[0].AssetTypeId);
            Assert.Equal(9L, affected[1].GroupAssetTypeId);
            Assert.Null(affected[1].BizId);

            // Installation 5 holds assets 20 and 21. Asset 20 has type 4, which the first affected
            // row names. Asset 21 has type 6, whose group is 9, as in the second row. Asset 22
            // also has type 4 but sits on installation 6, so it is left out.
            List<Asset> assets = OperationAssetAffectedDao.Instance.GetAssetAffectedByOperationId(1, 5, connection);
            Assert.Equal(new[] { 20L, 21L }, assets.Select(a => a.UniqueId).OrderBy(id => id));
            Asset child = assets.Single(a => a.UniqueId == 21);
            Assert.Equal(20L, child.ParentId);
            Assert.Equal("L21", child.LegacyElectronicId);
            Assert.Null(child.EuidHash);
        }

        [Fact]
        public void ProfileAndQuerySqlDaos()
        {
            execute("INSERT INTO PROFILE VALUES (3, 'TECH', 'Technician', 1)");
            Assert.Equal("Technician", ProfileDao.Instance.GetByBizId("TECH", connection).Caption);
            // The stored 1 is read as Active being true.
            Assert.True(ProfileDao.Instance.GetById(3, connection).Active);
            Assert.Null(ProfileDao.Instance.GetByBizId("ADMIN", connection));

            using (IDbTransaction transaction = connection.BeginTransaction())
            {
                // UpdateQuery returns the number of rows the statement changed.
                Assert.Equal(1, QuerySqlDao.Instance.UpdateQuery("UPDATE PROFILE SET CAPTION = NULL WHERE UNIQUE_ID = 3", transaction));
                transaction.Commit();
            }
            // Each row comes back as a dictionary keyed by column name, and a NULL column is read
            // as null.
            Dictionary<string, object> row = QuerySqlDao.Instance.ExecuteQuery("SELECT BIZ_ID, CAPTION FROM PROFILE", connection).Single();
            Assert.Equal("TECH", row["BIZ_ID"]);
            Assert.Null(row["CAPTION"]);
        }
    }
}
