#region Using

using System.Data;
using System.Linq;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;
using Torvotor.Core.Runtime;

#endregion

namespace Torvotor.Core.Session
{
    /// <summary>
    /// The session: the worker logged in on this device and the runtime that serves them.
    /// </summary>
    public class LoginHelper
    {
        private static readonly LoginHelper instance = new LoginHelper();

        private LoginHelper()
        {
        }

        public static LoginHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Null while nobody is logged in.
        /// </summary>
        public Worker User { get; private set; }

        /// <summary>
        /// After a log-out the runtime stays, disposed, until the next login: screens that close
        /// with the session still unsubscribe from it.
        /// </summary>
        public MobileRuntime Runtime { get; private set; }

        /// <summary>
        /// Logs in the local worker whose login (in any case) and password hash match, and starts
        /// their runtime; null when no worker matches.
        /// </summary>
        public Worker UserLogin(string login, string passwordHash)
        {
            SQLParameters parameters = new SQLParameters();
            parameters.Add("LOGIN", login);
            Worker worker;
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                worker = WorkerDao.Instance.GetWorkers("UPPER(LOGIN) = UPPER(@LOGIN)", parameters, connection).FirstOrDefault();
            }
            if (worker == null || worker.Password != passwordHash)
            {
                ApplicationLogging.LogInfo("LoginHelper :: Login refused for {0}", login);
                return null;
            }
            UserLogout();
            User = worker;
            Runtime = new MobileRuntime(worker.UniqueId);
            ApplicationLogging.LogInfo("LoginHelper :: {0} logged in", login);
            return worker;
        }

        public void UserLogout()
        {
            if (Runtime != null)
            {
                Runtime.Dispose();
            }
            User = null;
        }
    }
}
