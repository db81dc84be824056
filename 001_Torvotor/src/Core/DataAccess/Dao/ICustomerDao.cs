/*
 * Declares reading sites and installations through caller-supplied SQL fragments with parameters,
 * and reading one customer by its unique id.
 */
using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

namespace Torvotor.Core.DataAccess.Dao
{
    public interface ICustomerDao
    {
        List<Site> GetSites(string query, SQLParameters parameters, IDbConnection connection);
        List<Installation> GetInstallations(string condition, SQLParameters parameters, IDbConnection connection);
        Customer GetCustomer(long customerId, IDbConnection connection);
    }
}
