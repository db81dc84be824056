/*
 * Loads Site objects from the local database and completes each one with its customer and
 * installations, pointing every installation back to its site. All loading goes through getSites
 * on a connection the caller supplies. GetSiteById takes an open connection so that services
 * already holding one, such as InstallationService and WorkOrderService, can load sites on it.
 */
#region Using

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Dao.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

#endregion

namespace Torvotor.Core.Service.Impl
{
    /// <summary>
    /// Customers' sites, each with its customer and installations.
    /// </summary>
    public class CustomerService
    {
        private static readonly CustomerService instance = new CustomerService();

        private CustomerService()
        {
        }

        public static CustomerService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The query is the tail of a select over SITE S: from its FROM, or from extra columns
        /// such as ", (...) AS DISTANCE FROM ...".
        /// </summary>
        public List<Site> GetSitesByQuery(string query, SQLParameters parameters)
        {
            using (IDbConnection connection = DataBaseConnection.Open())
            {
                // The connection stays open until getSites has also loaded every customer and
                // installation, because those queries run on it too.
                return getSites(query, parameters, connection);
            }
        }

        /// <summary>
        /// Null for an unknown BizId.
        /// </summary>
        public Site GetSiteByBizId(string bizId)
        {
            SQLParameters parameters = new SQLParameters();
            parameters.Add("BIZ_ID", bizId);
            return GetSitesByQuery("FROM SITE S WHERE S.BIZ_ID = @BIZ_ID", parameters).FirstOrDefault();
        }

        internal Site GetSiteById(long siteId, IDbConnection connection)
        {
            SQLParameters parameters = new SQLParameters();
            parameters.Add("UNIQUE_ID", siteId, SQLType.Int);
            return getSites("FROM SITE S WHERE S.UNIQUE_ID = @UNIQUE_ID", parameters, connection).FirstOrDefault();
        }

        /// <summary>
        /// Runs one customer query and one installation query for each site, so a list of n sites
        /// costs 2n + 1 queries; for 3 sites that is 7.
        /// </summary>
        private static List<Site> getSites(string query, SQLParameters parameters, IDbConnection connection)
        {
            List<Site> sites = CustomerDao.Instance.GetSites(query, parameters, connection);
            foreach (Site site in sites)
            {
                site.Customer = CustomerDao.Instance.GetCustomer(site.CustomerId, connection);
                SQLParameters siteParameters = new SQLParameters();
                siteParameters.Add("SITE_ID", site.UniqueId, SQLType.Int);
                site.Installations = CustomerDao.Instance.GetInstallations("I.SITE_ID = @SITE_ID", siteParameters, connection);
                // The back-reference lets code holding an installation reach its site without
                // another query.
                site.Installations.ForEach(installation => installation.Site = site);
            }
            return sites;
        }
    }
}
