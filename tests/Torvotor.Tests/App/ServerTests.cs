/*
 * Runs the app's synchronization against a server started locally over a temporary folder. It
 * checks that wrong credentials load nothing and that a known worker's login fills the new device
 * database with the server's rows. The constructor copies data.json into a fresh folder, points
 * the static database path at a new file there, sets the tenant and starts the server. Dispose
 * logs out, stops the server, puts the earlier path back and deletes the folder. The class belongs
 * to the "Core database" collection, so it never runs alongside the other classes that also set
 * the static path.
 */
using System;
using System.IO;
using System.Linq;
using Torvotor.App.Android;
using Torvotor.App.Android.Helpers;
using Torvotor.Core.DataAccess;
using Torvotor.Core.Facade.Dto;
using Torvotor.Core.Runtime;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.Session;
using Xunit;

namespace Torvotor.Tests.App
{
    /// <summary>
    /// The app's synchronization against the server stand-in, over its
    /// own data file, on a new device database.
    /// </summary>
    [Collection("Core database")]
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the path in use before
        /// the test changed it, for Dispose to restore.
        /// </summary>
        readonly string previousPath = DataBaseConnection.Path;
        readonly string folder = Path.Combine(Path.GetTempPath(), "torvotor-server-" + Guid.NewGuid());
        readonly TorvotorServer.Server server;

        public ServerTests()
        {
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine(folder, "data.json"));
            DataBaseConnection.Path = Path.Combine(folder, "torvotor.db");
            TorvotorProperties.TenantId = "acme";
            server = new TorvotorServer.Server(folder);
            server.Start();
        }

        public void Dispose()
        {
            LoginHelper.Instance.UserLogout();
            server.Stop();
            DataBaseConnection.Path = previousPath;
            Directory.Delete(folder, true);
        }

        SynchronizeResponseCode synchronize(string login, string password)
        {
            // The password is hashed together with the login before it is sent, and Result blocks
            // until the synchronization completes.
            return TorvotorApp.Synchronize(login, PasswordHashHelper.CreateHash(login, password)).Result;
        }

        [Fact]
        public void SyncLoadsTheServerRowsForAKnownWorkerOnly()
        {
            // A rejected login must leave the worker table of the new database empty, so nothing
            // was loaded before authentication failed.
            Assert.Equal(SynchronizeResponseCode.UnableAuthenticateUser, synchronize("jan", "wrong"));
            Assert.Empty(WorkerService.Instance.GetWorkers());

            // The login is given in capitals here, so success expects the server's login check not
            // to depend on case.
            Assert.Equal(SynchronizeResponseCode.CompletedSuccessfully, synchronize("JAN", "secret"));
            Assert.Equal(new[] { "W1", "W2" }, WorkerService.Instance.GetWorkers().Select(w => w.BizId).OrderBy(b => b));
            Assert.Equal("Central pumping station", WorkOrderService.Instance.GetWorkOrderByBizId("WO1").TargetSite.Description);
        }
    }
}
