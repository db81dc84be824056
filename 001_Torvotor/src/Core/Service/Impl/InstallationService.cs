/*
 * Looks up one installation by BizId through CustomerDao and attaches its site, loaded through
 * CustomerService on the same connection.
 */
#region Using

using System.Data;
using System.Linq;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

#endregion

namespace Torvotor.Core.Service.Impl
{
    public class InstallationService
    {
        private static readonly InstallationService instance = new InstallationService();

        private InstallationService()
        {
        }

        public static InstallationService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The installation with its site; null for an unknown BizId.
        /// </summary>
        public Installation GetInstallationByBizId(string bizId)
        {
            SQLParameters parameters = new SQLParameters();
            parameters.Add("BIZ_ID", bizId);
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                Installation installation = CustomerDao.Instance.GetInstallations("I.BIZ_ID = @BIZ_ID", parameters, connection).FirstOrDefault();
                if (installation != null)
                {
                    // GetSiteById returns the site with its customer and a freshly loaded list of
                    // its installations, so the found installation appears there again as a
                    // separate object.
                    installation.Site = CustomerService.Instance.GetSiteById(installation.SiteId, connection);
                }
                return installation;
            }
        }
    }
}
