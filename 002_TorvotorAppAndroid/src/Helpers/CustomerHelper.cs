/*
 * Loads up to 50 Site records through CustomerService, either from the whole table or only those
 * matching a text filter. Each GetSites overload builds a SQL fragment, runs it on a thread-pool
 * task and awaits the result. When a device location is given, the fragment adds a
 * squared-distance column so that nearby sites with coordinates come first. If that first query
 * throws, the method logs the error and runs a simpler query ordered only by description; if that
 * also throws, it returns an empty list. The overloads share no state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using Android.Locations;
using Torvotor.Common;
using Torvotor.Common.Logging;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.DataAccess.Parameter;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Helpers
{
    public static class CustomerHelper
    {
        /// <summary>
        /// Returns up to 50 sites. With no location they are ordered by description; with a
        /// location they are ordered by closeness, and sites lacking coordinates come last.
        /// </summary>
        public static async Task<List<Site>> GetSites(Location location = null)
        {
            List<Site> sites = null;
            // This is the default fragment. It starts at FROM and carries no select list of its
            // own.
            string sqlQueryString = "FROM SITE S ORDER BY S.DESCRIPTION LIMIT 50";
            bool retry = false;

            try
            {
                // The fragment begins with a comma and adds a DISTANCE column: the squared
                // difference between latitude and GEO_X plus the squared difference between
                // longitude and GEO_Y. No square root is taken, and the ordering stays the same
                // without it. For example, latitude 48.2 against GEO_X 48.0 and longitude 16.4
                // against GEO_Y 16.3 gives 0.04 + 0.01 = 0.05. The CASE ranks sites with empty or
                // null coordinates as 1, so they sort after all located sites.
                if(location != null)
                    sqlQueryString = string.Format(", (SELECT\r\n" +
                                                        "({0}-CAST(S.GEO_X AS DECIMAL(10,8)))\r\n" +
                                                        "*({0}-CAST(S.GEO_X AS DECIMAL(10,8)))\r\n" +
                                                        "+({1}-CAST(S.GEO_Y AS DECIMAL(10,8)))\r\n" +
                                                        "*({1}-CAST(S.GEO_Y AS DECIMAL(10,8)))\r\n" +
                                                        "WHERE \r\n\t\t" +
                                                        "(NOT S.GEO_X IS NULL AND S.GEO_X <> '') AND\r\n" +
                                                        "(NOT S.GEO_Y IS NULL AND S.GEO_Y <> '')\r\n" +
                                                        ") AS DISTANCE\r\n" +
                                                    "FROM\r\n" +
                                                        "SITE S\r\n" +
                                                    "ORDER BY \r\n" +
                                                        "(CASE\r\n" +
                                                            "WHEN (S.GEO_X = ''\r\n" +
                                                                  "OR S.GEO_Y = ''\r\n" +
                                                                  "OR S.GEO_X IS NULL\r\n" +
                                                                  "OR S.GEO_Y IS NULL) THEN 1 \r\n" +
                                                            "ELSE 0 \r\n" +
                                                        "END),\r\n" +
                                                        "DISTANCE,\r\n" +
                                                        "S.DESCRIPTION ASC\r\n" +
                                                    "LIMIT 50",
                                                    location.Latitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."),
                                                    location.Longitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."));

                // Task.Run moves the synchronous service call off the calling thread, so an
                // awaiting UI caller is not blocked while the query runs.
                sites = await System.Threading.Tasks.Task.Run(() => 
                    {
                        return CustomerService.Instance.GetSitesByQuery(sqlQueryString, new SQLParameters());
                    });
            }
            catch (Exception ex)
            {
                // Any exception from building or running the first query is caught here, and
                // control moves to the fallback below.
                ApplicationLogging.LogError("Error getting sites; retrying...", ex);
                retry = true;
            }

            if(retry) 
            {              
                try
                {
                    // The fallback drops the location entirely, so a distance query that fails
                    // still yields sites ordered by description.
                    sqlQueryString = "FROM SITE S ORDER BY S.DESCRIPTION LIMIT 50";
                    sites = await System.Threading.Tasks.Task.Run(() => 
                        {
                            return CustomerService.Instance.GetSitesByQuery(sqlQueryString, new SQLParameters());
                        });
                }
                catch (Exception ex)
                {
                    ApplicationLogging.LogError("Error getting sites", ex);
                    // An empty list rather than null keeps the Count below and the caller working
                    // when both attempts fail.
                    sites = new List<Site>();
                }
            }

            ApplicationLogging.LogDebug("Sites found: " + sites.Count);
            return sites;
        }

        /// <summary>
        /// This follows the same two-attempt flow as the other overload. It is limited to sites
        /// whose description, address, city or zip code contains filter, and the four tests are
        /// joined with OR.
        /// </summary>
        public static async Task<List<Site>> GetSites(string filter, Location location = null)
        {
            List<Site> sites = null;

            string query = "FROM SITE S \r\n" +
                                "WHERE \r\n" +
                                "S.DESCRIPTION LIKE @DESCRIPTION OR\r\n" +
                                "S.ADDRESS LIKE @ADDRESS OR\r\n" +
                                "S.CITY LIKE @CITY OR\r\n" +
                                "S.ZIP_CODE LIKE @ZIP_CODE\r\n" +
                                "ORDER BY S.DESCRIPTION\r\n " +
 								"LIMIT 50";

            bool retry = false;

            try
            {
                // Here the distance is a plain computed column with no WHERE guard, so rows with
                // empty or null GEO values are cast as well. The CASE in ORDER BY still places
                // those rows after the located sites.
                if(location != null)
                    query = string.Format(", ({0}-CAST(S.GEO_X AS DECIMAL(10,8)))\r\n" +
                                            "*({0}-CAST(S.GEO_X AS DECIMAL(10,8)))\r\n" +
                                            "+({1}-CAST(S.GEO_Y AS DECIMAL(10,8)))\r\n" +
                                            "*({1}-CAST(S.GEO_Y AS DECIMAL(10,8))) AS DISTANCE\r\n" +
                                        "FROM\r\n" +
                                            "SITE S \r\n" +
                                        "WHERE \r\n" +
                                            "S.DESCRIPTION LIKE @DESCRIPTION OR\r\n" +
                                            "S.ADDRESS LIKE @ADDRESS OR\r\n" +
                                            "S.CITY LIKE @CITY OR\r\n" +
                                            "S.ZIP_CODE LIKE @ZIP_CODE\r\n" +
                                        "ORDER BY\r\n" +
                                            "(CASE\r\n" +
                                            "WHEN (S.GEO_X = ''\r\n" +
                                                      "OR S.GEO_Y = ''\r\n" +
                                                      "OR S.GEO_X IS NULL\r\n" +
                                                      "OR S.GEO_Y IS NULL) THEN 1 \r\n" +
                                            "ELSE 0 \r\n" +
                                        "END),\r\n" +
                                            "DISTANCE,\r\n" +
                                            "S.DESCRIPTION ASC\r\n " +
 							            "LIMIT 50",
                                    location.Latitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."),
                                    location.Longitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."));

                // The named @ parameters carry the filter value, so filter text is never spliced
                // into the query string.
                SQLParameters parameters = new SQLParameters();

                // Wrapping the filter in %…% makes each LIKE a substring match. A null filter
                // formats as %% and matches every non-null value, and any % or _ inside filter
                // acts as a wildcard.
                parameters.Add("DESCRIPTION", string.Format("%{0}%", filter));
                parameters.Add("ADDRESS", string.Format("%{0}%", filter));
                parameters.Add("CITY", string.Format("%{0}%", filter));
                parameters.Add("ZIP_CODE", string.Format("%{0}%", filter));

                sites = await System.Threading.Tasks.Task.Run(() => 
                    {
                        return CustomerService.Instance.GetSitesByQuery(query, parameters);
                    });
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("Error getting sites; retrying...", ex);
                retry = true;
            }

            if(retry) 
            {              
                try
                {
                    // The retry query is the same as the initial filtered query, with no distance
                    // column and ordered only by description.
                    query = "FROM SITE S \r\n" +
                                "WHERE \r\n" +
                                "S.DESCRIPTION LIKE @DESCRIPTION OR\r\n" +
                                "S.ADDRESS LIKE @ADDRESS OR\r\n" +
                                "S.CITY LIKE @CITY OR\r\n" +
                                "S.ZIP_CODE LIKE @ZIP_CODE\r\n" +
                                "ORDER BY S.DESCRIPTION\r\n " +
 								"LIMIT 50";

                    // The retry builds its own parameter set holding the same four patterns as the
                    // first attempt.
                    SQLParameters retryParameters = new SQLParameters();

                    retryParameters.Add("DESCRIPTION", string.Format("%{0}%", filter));
                    retryParameters.Add("ADDRESS", string.Format("%{0}%", filter));
                    retryParameters.Add("CITY", string.Format("%{0}%", filter));
                    retryParameters.Add("ZIP_CODE", string.Format("%{0}%", filter));

                    sites = await System.Threading.Tasks.Task.Run(() => 
                        {
                            return CustomerService.Instance.GetSitesByQuery(query, retryParameters);
                        });
                }
                catch (Exception ex)
                {
                    ApplicationLogging.LogError("Error getting sites", ex);
                    // If the fallback also fails, an empty list is returned instead of null.
                    sites = new List<Site>();
                }
            }

            // A successful first attempt skips the retry block entirely and reaches this point
            // with its own result.
            ApplicationLogging.LogDebug("Sites found: " + sites.Count);
            return sites;
        }
    }
}
