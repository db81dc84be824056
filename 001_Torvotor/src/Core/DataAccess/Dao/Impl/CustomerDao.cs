/*
 * Reads customer-side records through ADO.NET: sites and installations from SQL that callers
 * partly supply, and a single customer by id. Each method creates a command on the caller's
 * connection and executes it through SQLCommandHelper. It maps fixed column positions onto model
 * objects and disposes the command and reader before returning. The connection itself is left to
 * the caller.
 */
#region Using

using System.Collections.Generic;
using System.Data;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;

#endregion

namespace Torvotor.Core.DataAccess.Dao.Impl
{
    internal class CustomerDao : ICustomerDao
    {
        /// <summary>
        /// A single shared instance. The private constructor prevents any other, and the class
        /// holds no state between calls.
        /// </summary>
        private static readonly CustomerDao instance = new CustomerDao();

        private CustomerDao()
        {
        }

        public static CustomerDao Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The query is the tail of the select list: from its FROM, or from extra columns such as
        /// ", (...) AS DISTANCE FROM ...". Site S is the table the columns come from.
        /// </summary>
        public List<Site> GetSites(string query, SQLParameters parameters, IDbConnection connection)
        {
            List<Site> sites = new List<Site>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                // The fixed prefix ends in a space, so a tail such as "FROM SITE S WHERE
                // S.CUSTOMER_ID = @ID" can follow it directly. Any extra columns come after
                // position 8 and are not read.
                sqlCommand.CommandText = "SELECT S.UNIQUE_ID, S.BIZ_ID, S.DESCRIPTION, S.ADDRESS, S.CITY, S.ZIP_CODE, S.GEO_X, S.GEO_Y, S.CUSTOMER_ID " + query;
                // Parameters are attached before execution, so the placeholders in the caller's
                // tail get their values.
                parameters.AddTo(sqlCommand);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        // Position 0 is read as a non-null Int64, and a NULL CUSTOMER_ID maps to
                        // 0.
                        sites.Add(new Site
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            Description = SQLCommandHelper.StringValue(reader, 2),
                            Address = SQLCommandHelper.StringValue(reader, 3),
                            City = SQLCommandHelper.StringValue(reader, 4),
                            ZipCode = SQLCommandHelper.StringValue(reader, 5),
                            GeoX = SQLCommandHelper.StringValue(reader, 6),
                            GeoY = SQLCommandHelper.StringValue(reader, 7),
                            CustomerId = SQLCommandHelper.LongValue(reader, 8) ?? 0
                        });
                    }
                }
            }
            return sites;
        }

        /// <summary>
        /// The condition is on INSTALLATION I.
        /// </summary>
        public List<Installation> GetInstallations(string condition, SQLParameters parameters, IDbConnection connection)
        {
            List<Installation> installations = new List<Installation>();
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                // Example: the condition "I.SITE_ID = @SITE_ID" selects one site's installations.
                // WHERE is already written, so the condition must not repeat it.
                sqlCommand.CommandText = "SELECT I.UNIQUE_ID, I.BIZ_ID, I.CAPTION, I.DESCRIPTION, I.SITE_ID FROM INSTALLATION I WHERE " + condition;
                parameters.AddTo(sqlCommand);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    while (reader.Read())
                    {
                        // A NULL SITE_ID maps to 0.
                        installations.Add(new Installation
                        {
                            UniqueId = reader.GetInt64(0),
                            BizId = SQLCommandHelper.StringValue(reader, 1),
                            Caption = SQLCommandHelper.StringValue(reader, 2),
                            Description = SQLCommandHelper.StringValue(reader, 3),
                            SiteId = SQLCommandHelper.LongValue(reader, 4) ?? 0
                        });
                    }
                }
            }
            return installations;
        }

        public Customer GetCustomer(long customerId, IDbConnection connection)
        {
            using (IDbCommand sqlCommand = connection.CreateCommand())
            {
                sqlCommand.CommandText = "SELECT UNIQUE_ID, BIZ_ID FROM CUSTOMER WHERE UNIQUE_ID = @UNIQUE_ID";
                SQLCommandHelper.InsertParameter(sqlCommand, "@UNIQUE_ID", customerId, DbType.Int64);
                using (IDataReader reader = SQLCommandHelper.ExecuteQuery(sqlCommand))
                {
                    // Only the first row is used, and no row gives null.
                    return reader.Read() ? new Customer { UniqueId = reader.GetInt64(0), BizId = SQLCommandHelper.StringValue(reader, 1) } : null;
                }
            }
        }
    }
}
