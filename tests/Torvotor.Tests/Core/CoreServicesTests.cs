/*
 * Tests the Core services and app helpers against one temporary database that the CoreDatabase
 * fixture seeds and that every class in the "Core database" collection shares. The fixture points
 * the static connection path at a new file, inserts a customer, sites, installations, media, work
 * order types, task data, workers and route orders, and saves the server address setting. Tests
 * read these rows through the services and helpers. Some tests change them: the worker block
 * fields, a test setting, and WO3's status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Locations;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Services.Persistence;
using Torvotor.Copernico;
using Torvotor.Copernico.Message;
using Torvotor.Copernico.Message.Impl;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Runtime;
using Torvotor.Core.Runtime.Order;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.Session;
using Xunit;

namespace Torvotor.Tests.Core
{
    /// <summary>
    /// One temporary database for the Core tests, which share the static connection path and
    /// settings; the broker is this machine's.
    /// </summary>
    public class CoreDatabase : IDisposable
    {
        /// <summary>
        /// A new file name for each fixture instance, so a run never reuses rows from an earlier
        /// one.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "torvotor-core-" + Guid.NewGuid() + ".db");

        public CoreDatabase()
        {
            // Must be set before Execute, which opens its connection through DataBaseConnection.
            // The seed issues no CREATE TABLE, so the schema must already be there when the
            // connection opens. S3 is stored with an empty GEO_X and a NULL GEO_Y, so it has no
            // position. Only WO1, WO4 and WO6 have planned times, and only WO4 is FINISHED.
            DataBaseConnection.Path = file;
            Execute(@"INSERT INTO CUSTOMER (UNIQUE_ID, BIZ_ID) VALUES (1, 'C1');
                INSERT INTO SITE (UNIQUE_ID, BIZ_ID, CUSTOMER_ID, DESCRIPTION, ADDRESS, CITY, ZIP_CODE, GEO_X, GEO_Y) VALUES
                    (1, 'S1', 1, 'Alpha depot', 'Main St 1', 'Madrid', '28001', '40.0', '-3.0'),
                    (2, 'S2', 1, 'Beta plant', 'Side St 2', 'Toledo', '45001', '41.0', '-4.0'),
                    (3, 'S3', 1, 'Gamma shop', 'Elm St 3', 'Madrid', '28002', '', NULL);
                INSERT INTO INSTALLATION (UNIQUE_ID, BIZ_ID, SITE_ID, CAPTION) VALUES (1, 'I1', 1, 'Boiler'), (2, 'I2', 1, 'Pump');
                INSERT INTO ENTITY_MEDIA (UNIQUE_ID, ENTITY_TYPE, ENTITY_ID, NAME, MIME_TYPE) VALUES (1, 'Site', 1, 'plan.png', 'image/png');
                INSERT INTO WORK_ORDER_TYPE (UNIQUE_ID, BIZ_ID, CAPTION, MIN_TIME) VALUES (1, 'T1', 'Repair', 60), (2, 'T2', 'Inspection', NULL);
                INSERT INTO WORK_ORDER_TASK_DATA (UNIQUE_ID, BIZ_ID, WORK_ORDER_TYPE_ID, CAPTION, TASK_DATA_TYPE, REQUIRED)
                    VALUES (1, 'TD1', 1, 'Serial', 'Barcode', 'Yes');
                INSERT INTO WORKER (UNIQUE_ID, BIZ_ID, LOGIN, PASSWORD, NAME) VALUES (1, 'W1', 'jdoe', 'HASH1', 'John'), (2, 'W2', 'asmith', 'HASH2', 'Ann');
                INSERT INTO WORK_ORDER (UNIQUE_ID, BIZ_ID, STATUS, PLANNED_TIME, TARGET_SITE_ID, WORK_ORDER_TYPE_ID) VALUES
                    (1, 'WO1', 'PENDING', '2030-01-01 10:00:00', 1, 1), (2, 'WO2', 'PENDING', NULL, 2, 2), (3, 'WO3', 'PENDING', NULL, 1, 1),
                    (4, 'WO4', 'FINISHED', '2030-01-02 10:00:00', 1, 1), (5, 'WO5', 'PENDING', NULL, 1, 1),
                    (6, 'WO6', 'PENDING', '2030-01-03 10:00:00', 2, 2);
                INSERT INTO ROUTE_ORDERS (UNIQUE_ID, WORK_ORDER_ID, ASSIGNED_WORKER_ID) VALUES (1, 1, 1), (2, 2, 1), (3, 3, 2), (4, 4, 1), (5, 5, 1), (6, 6, 2);");
            AppSettingsService.Instance.SaveOrUpdateSetting("server.address", "localhost");
        }

        /// <summary>
        /// Each call opens and disposes its own connection and returns the first column of the
        /// first row, which suits COUNT(*) and single-value checks; the seed ignores the result.
        /// </summary>
        public static object Execute(string sql)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            // Only the file is removed; DataBaseConnection.Path keeps pointing at it.
            File.Delete(file);
        }
    }

    /// <summary>
    /// xUnit creates one CoreDatabase for all classes marked with this collection name and runs
    /// those classes one after another, which is what lets them share the static path.
    /// </summary>
    [CollectionDefinition("Core database")]
    public class CoreDatabaseCollection : ICollectionFixture<CoreDatabase>
    {
    }

    [Collection("Core database")]
    public class CoreServicesTests
    {
        static Location at(double latitude, double longitude)
        {
            return new Location("test") { Latitude = latitude, Longitude = longitude };
        }

        /// <summary>
        /// Blocks on the task, then projects each site's business id in the order returned.
        /// </summary>
        static IEnumerable<string> bizIds(Task<List<Site>> sites)
        {
            return sites.Result.Select(site => site.BizId);
        }

        static IEnumerable<string> bizIds(Task<List<WorkOrder>> workOrders)
        {
            return workOrders.Result.Select(order => order.BizId);
        }

        [Fact]
        public void SitesWithAndWithoutFilterAndPosition()
        {
            // Relies on the unfiltered list starting with S1, the order checked further down.
            Site alpha = CustomerHelper.GetSites().Result.First();
            Assert.Equal(new[] { "Boiler", "Pump" }, alpha.Installations.Select(i => i.Caption).OrderBy(c => c));
            Assert.Equal("C1", alpha.Customer.BizId);
            Assert.Equal("image/png", Assert.Single(MultimediaService.Instance.GetEntityMediaById(EntityType.Site, alpha.UniqueId)).MimeType);
            Assert.Equal("C1", InstallationService.Instance.GetInstallationByBizId("I1").Site.Customer.BizId);
            Assert.Equal(new[] { "S1", "S2", "S3" }, bizIds(CustomerHelper.GetSites()));
            // The position equals S2's coordinates, so S2 (distance 0) comes before S1 at (40,
            // -3). S3 has no coordinates and ends last.
            Assert.Equal(new[] { "S2", "S1", "S3" }, bizIds(CustomerHelper.GetSites(at(41.0, -4.0))));
            // "Beta" appears only in S2's description.
            Assert.Equal(new[] { "S2" }, bizIds(CustomerHelper.GetSites("Beta")));
            // "Madrid" is the city of S1 and S3. From S1's own position S1 comes first, and S3,
            // having no position, follows.
            Assert.Equal(new[] { "S1", "S3" }, bizIds(CustomerHelper.GetSites("Madrid", at(40.0, -3.0))));
        }

        /// <summary>
        /// Of worker 1's orders, only WO1 and WO4 have a planned time, and WO4 is FINISHED, so WO1
        /// is the only scheduled one.
        /// </summary>
        [Fact]
        public void ScheduledAndFlexibleWorkOrdersOfAWorker()
        {
            // WO6, planned too, is Ann's.
            Assert.Equal(new[] { "WO1" }, bizIds(WorkOrderHelper.GetScheduledWorkOrdersSortedByDate(1, new DateTime(2024, 3, 5))));
            WorkOrder scheduled = WorkOrderService.Instance.GetWorkOrderByBizId("WO1");
            Assert.Equal(new DateTime(2030, 1, 1, 10, 0, 0), scheduled.PlannedTime);
            Assert.Equal("S1", scheduled.TargetSite.BizId);
            Assert.Equal(60, scheduled.WorkOrderType.MinTime);
            // Worker 1's pending orders without a planned time are WO2 and WO5. WO5 sits at S1,
            // distance 0 from (40, -3), so it comes before WO2 at S2.
            Assert.Equal(new[] { "WO5", "WO2" }, bizIds(WorkOrderHelper.GetFlexibleWorkOrders(1, at(40.0, -3.0))));
            // Only WO2 has the type whose caption is "Inspection".
            Assert.Equal(new[] { "WO2" }, bizIds(WorkOrderHelper.GetFlexibleWorkOrders(1, "Inspection")));
        }

        [Fact]
        public void WorkOrderTypesWithTheirTaskData()
        {
            List<WorkOrderType> types = WorkOrderService.Instance.GetWorkOrderTypes();
            // Types come back ordered by caption, so types[1] is Repair, the type that owns TD1.
            Assert.Equal(new[] { "Inspection", "Repair" }, types.Select(t => t.Caption));
            WorkOrderTaskData serial = Assert.Single(types[1].TaskData);
            // The stored strings 'Barcode' and 'Yes' are read back as enum values.
            Assert.Equal(WorkOrderTaskDataType.Barcode, serial.TaskDataType);
            Assert.Equal(RequiredType.Yes, serial.Required);
        }

        [Fact]
        public void WorkerLogsInAndIsUpdatedBlockedAndUnblocked()
        {
            Assert.Null(LoginHelper.Instance.UserLogin("jdoe", "wrong"));
            // The stored hash is passed as the password, and the login in capitals must still
            // match.
            Worker worker = LoginHelper.Instance.UserLogin("JDOE", "HASH1");
            Assert.Equal("W1", worker.BizId);
            worker.BlockedReason = "Break - lunch";
            worker.BlockedUntil = DateTime.UtcNow.AddMinutes(30);
            WorkerService.Instance.UpdateWorker(worker);
            Worker stored = WorkerService.Instance.GetWorkers().Single(w => w.BizId == "W1");
            Assert.Equal("Break - lunch", stored.BlockedReason);
            // A one-minute margin on each side absorbs the time between setting the value and
            // reading it back.
            Assert.InRange(stored.BlockedUntil.Value, DateTime.UtcNow.AddMinutes(29), DateTime.UtcNow.AddMinutes(31));
            // Clearing both fields and saving again must store nulls, and it leaves W1 unblocked
            // for the other tests sharing the database.
            worker.BlockedReason = null;
            worker.BlockedUntil = null;
            WorkerService.Instance.UpdateWorker(worker);
            Assert.Null(WorkerService.Instance.GetWorkers().Single(w => w.BizId == "W1").BlockedUntil);
            LoginHelper.Instance.UserLogout();
            Assert.Null(LoginHelper.Instance.User);
        }

        [Fact]
        public void SettingsAreReadWithADefaultAndSaved()
        {
            Assert.Equal("none", AppSettingsService.Instance.GetSafeSetting("test.setting", "none"));
            // SaveOrUpdateSetting creates the missing key, then UpdateSetting overwrites the
            // existing value.
            AppSettingsService.Instance.SaveOrUpdateSetting("test.setting", "1");
            AppSettingsService.Instance.UpdateSetting("test.setting", "2");
            Assert.Equal("2", AppSettingsService.Instance.GetSafeSetting("test.setting", "none"));
            Assert.Equal("1", SystemService.Instance.GetProperty("mobile.db.version"));
        }

        [Fact]
        public void PersistedObjectsOfTwoTypesUnderOneIdStayApart()
        {
            // A fresh id keeps this test from meeting files left by another run.
            string id = "test-" + Guid.NewGuid();
            FilePersistenceService.Instance.Save(id, "text");
            // Stored under the same id as the string but as another type, it must not replace the
            // string.
            FilePersistenceService.Instance.Save(id, new byte[] { 7 });
            FilePersistenceService.Instance.Delete<byte[]>(id);
            Assert.Equal("text", FilePersistenceService.Instance.Load<string>(id));
            Assert.Null(FilePersistenceService.Instance.Load<byte[]>(id));
            FilePersistenceService.Instance.Delete<string>(id);
        }

        [Fact]
        public void OrderMultimediaIsKeptUntilTheFinishedOrderIsSent()
        {
            List<BaseCEMessage> sent = new List<BaseCEMessage>();
            // Collects every message published on the server topic until the using block disposes
            // the subscription.
            using (MessageManager.Instance.Subscribe(TorvotorProperties.ServerTopic, sent.Add))
            {
                OrderContext context = new OrderContext("WO3");
                // WO3 is a pending order of worker 2. Its picture is first kept in
                // MULTIMEDIA_TEMP_DATA, as the count below shows.
                context.AddMultimediaData("MultimediaData", "Picture1", new MemoryStream(new byte[] { 1, 2, 3 }), "image/png", ConnectionType.MMS);
                Assert.Equal(1L, CoreDatabase.Execute("SELECT COUNT(*) FROM MULTIMEDIA_TEMP_DATA"));
                context.Finish(2);
            }
            // The single message sent is JSON; its first Media entry carries the picture bytes as
            // base64.
            JsonElement media = JsonDocument.Parse(((JsonCEMessage)Assert.Single(sent)).Text).RootElement.GetProperty("Media")[0];
            Assert.Equal(new byte[] { 1, 2, 3 }, media.GetProperty("Data").GetBytesFromBase64());
            // Sending the finished order must remove the kept picture and mark the order FINISHED.
            Assert.Equal(0L, CoreDatabase.Execute("SELECT COUNT(*) FROM MULTIMEDIA_TEMP_DATA"));
            Assert.Equal("FINISHED", CoreDatabase.Execute("SELECT STATUS FROM WORK_ORDER WHERE BIZ_ID = 'WO3'"));
        }
    }
}
