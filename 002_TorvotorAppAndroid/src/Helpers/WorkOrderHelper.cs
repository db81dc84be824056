/*
 * Loads a worker's unfinished work orders through WorkOrderService and groups them by planned day.
 * Each query method builds a SQL fragment that joins ROUTE_ORDERS on the worker and binds named
 * parameters. It runs the service call on a thread-pool task and returns the orders, or logs any
 * exception and returns an empty list. Scheduled orders have a planned time and are ordered by it.
 * Flexible orders have none and are ordered by id, or by squared distance from a given location.
 * GroupWorkOrdersByDate expects the time-ordered output of the scheduled queries, because it
 * starts a new group only when the date differs from the previous order's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Locations;
using Torvotor.App.Android.Model;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess.Parameter;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Helpers
{
	public static class WorkOrderHelper
	{
		/// <summary>
		/// Walks the orders once, adding each to the last group when its planned date matches and
		/// otherwise opening a new group. A leading group for today's UTC date is always created,
		/// so it may stay empty. Because only the latest group is compared, unsorted input repeats
		/// dates: days today, today, tomorrow, today give three groups holding 2, 1 and 1 orders.
		/// </summary>
		public static List<WorkOrderGroup> GroupWorkOrdersByDate(List<WorkOrder> workOrders)
		{
			var list = new List<WorkOrderGroup>();
			try
			{
				// A null or empty input returns an empty list, without the today group.
				if (workOrders != null && workOrders.Count > 0)
				{
					var index = 0;
					var group = new WorkOrderGroup {Date = DateTime.UtcNow.Date};
					list.Add(group);

					foreach (var wo in workOrders)
					{
						// Orders without a planned time belong to no day and are dropped.
						if (wo.PlannedTime == null)
							continue;
						if (wo.PlannedTime.Value.Date == list[index].Date)
						{
							list[index].Orders.Add(wo);
						}
						else
						{
							group = new WorkOrderGroup {Date = wo.PlannedTime.Value.Date};
							group.Orders.Add(wo);
							list.Add(group);
							index++;
						}
					}
				}
			}
			catch (Exception e)
			{
				// On an exception the groups built so far are still returned.
				ApplicationLogging.LogError("Error getting order groups", e);
			}
			return list;
		}
		/// <summary>
		/// The query text starts at FROM and is passed whole to GetWorkOrdersByQuery. WORKER_ID
		/// reaches it as a bound parameter, not as text in the query.
		/// </summary>
		public static async Task<List<WorkOrder>> GetScheduledWorkOrdersSortedByDate(long workerId)
		{
			List<WorkOrder> result;
			try
			{
				var query = @"FROM WORK_ORDER WO 
                                 INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                 WHERE 
                                    WO.STATUS <> 'FINISHED' AND 
                                    WO.PLANNED_TIME IS NOT NULL 
                                 ORDER BY WO.PLANNED_TIME";
				var parameters = new SQLParameters();
				parameters.Add("WORKER_ID", workerId, SQLType.Int);
				// Task.Run moves the synchronous service call off the caller's thread. Any
				// exception it throws surfaces at the await and is caught below, which yields an
				// empty list.
				result = await Task.Run(() => WorkOrderService.Instance.GetWorkOrdersByQuery(query, parameters));
			}
			catch (Exception e)
			{
				ApplicationLogging.LogError("Error getting scheduled orders", e);
				result = new List<WorkOrder>();
			}
			ApplicationLogging.LogDebug("Scheduled work orders found: " + result.Count);
			return result;
		}
		/// <summary>
		/// Same as the overload above, but keeps only orders planned on or after minDate instead of
		/// every order with a planned time.
		/// </summary>
		public static async Task<List<WorkOrder>> GetScheduledWorkOrdersSortedByDate(long workerId, DateTime minDate)
		{
			List<WorkOrder> result;
			try
			{
				var query = @"FROM WORK_ORDER WO 
                                 INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                 WHERE 
                                    WO.STATUS <> 'FINISHED' AND 
                                    WO.PLANNED_TIME >= @MIN_DATE 
                                 ORDER BY WO.PLANNED_TIME";
				// Only the date part is kept and bound as a yyyy-MM-dd string, so the time of day
				// in minDate does not reach the query.
				var minDateString = minDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				var parameters = new SQLParameters();
				parameters.Add("WORKER_ID", workerId, SQLType.Int);
				parameters.Add("MIN_DATE", minDateString, SQLType.String);
				result = await Task.Run(() => WorkOrderService.Instance.GetWorkOrdersByQuery(query, parameters));
			}
			catch (Exception e)
			{
				ApplicationLogging.LogError("Error getting scheduled orders", e);
				result = new List<WorkOrder>();
			}
			ApplicationLogging.LogDebug("Scheduled work orders found: " + result.Count);
			return result;
		}
		/// <summary>
		/// Without a location the orders come in UNIQUE_ID order. With one, the query is replaced
		/// by a variant that also joins SITE to read its coordinates and sorts nearest first.
		/// </summary>
		public static async Task<List<WorkOrder>> GetFlexibleWorkOrders(long workerId, Location location = null)
		{
			List<WorkOrder> result;
			try
			{
				var query = @"FROM WORK_ORDER WO 
                                 INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                 WHERE 
                                    WO.STATUS <> 'FINISHED' AND 
                                    WO.PLANNED_TIME IS NULL 
                                 ORDER BY WO.UNIQUE_ID";
				if (location != null)
				{
					// The coordinates are written into the text rather than bound. Latitude is
					// paired with GEO_X and longitude with GEO_Y, and the sum of squared
					// differences becomes DISTANCE; leaving out the square root keeps the same
					// order. Example: latitude 1 and longitude 2 against GEO_X 4 and GEO_Y 6 give
					// 9 + 16 = 25. This fragment starts with a comma and the extra column rather
					// than with FROM.
					query = string.Format(@", ({0}-CAST(GEO_X AS DECIMAL))
                                                *({0}-CAST(GEO_X AS DECIMAL))
                                                +({1}-CAST(GEO_Y AS DECIMAL))
                                                *({1}-CAST(GEO_Y AS DECIMAL)) AS DISTANCE
                                         FROM
                                            WORK_ORDER WO 
                                            INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                            INNER JOIN SITE S ON WO.TARGET_SITE_ID = S.UNIQUE_ID
                                         WHERE 
                                            WO.STATUS <> 'FINISHED' AND 
                                            WO.PLANNED_TIME IS NULL 
                                         ORDER BY DISTANCE ASC", location.Latitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."),
																location.Longitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."));
				}
				var parameters = new SQLParameters();
				parameters.Add("WORKER_ID", workerId, SQLType.Int);
				result = await Task.Run(() => WorkOrderService.Instance.GetWorkOrdersByQuery(query, parameters));
			}
			catch (Exception e)
			{
				ApplicationLogging.LogError("Error getting flexible orders", e);
				result = new List<WorkOrder>();
			}
			ApplicationLogging.LogDebug("Flexible work orders found: " + result.Count);
			return result;
		}
		/// <summary>
		/// Like the overload above, but joins SITE and WORK_ORDER_TYPE so that an order matches
		/// when its site description or its type caption contains filter.
		/// </summary>
		public static async Task<List<WorkOrder>> GetFlexibleWorkOrders(long workerId, string filter, Location location = null)
		{
			List<WorkOrder> result;
			try
			{
				var query = @"FROM WORK_ORDER WO 
                                 INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                 INNER JOIN SITE S ON WO.TARGET_SITE_ID = S.UNIQUE_ID 
                                 INNER JOIN WORK_ORDER_TYPE WOT ON WO.WORK_ORDER_TYPE_ID = WOT.UNIQUE_ID
                                 WHERE 
                                    WO.STATUS <> 'FINISHED' AND 
                                    WO.PLANNED_TIME IS NULL AND
                                    (S.DESCRIPTION LIKE @SITE_DESCRIPTION OR WOT.CAPTION LIKE @ORDER_TYPE)
                                 ORDER BY WO.UNIQUE_ID";
				if (location != null)
				{
					query = string.Format(@", ({0}-CAST(GEO_X AS DECIMAL))
                                                *({0}-CAST(GEO_X AS DECIMAL))
                                                +({1}-CAST(GEO_Y AS DECIMAL))
                                                *({1}-CAST(GEO_Y AS DECIMAL)) AS DISTANCE
                                         FROM
                                            WORK_ORDER WO 
                                            INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                            INNER JOIN SITE S ON WO.TARGET_SITE_ID = S.UNIQUE_ID 
                                            INNER JOIN WORK_ORDER_TYPE WOT ON WO.WORK_ORDER_TYPE_ID = WOT.UNIQUE_ID
                                         WHERE 
                                            WO.STATUS <> 'FINISHED' AND 
                                            WO.PLANNED_TIME IS NULL AND
                                            (S.DESCRIPTION LIKE @SITE_DESCRIPTION OR WOT.CAPTION LIKE @ORDER_TYPE)
                                         ORDER BY DISTANCE ASC", location.Latitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."),
																location.Longitude.ToString(CultureInfo.InvariantCulture).Replace(",", "."));
				}
				var parameters = new SQLParameters();
				parameters.Add("WORKER_ID", workerId, SQLType.Int);
				// The same text fills both LIKE patterns, wrapped in % wildcards, so "pump"
				// becomes "%pump%" and matches anywhere in the value. A null or empty filter
				// yields "%%", which matches every non-null value.
				parameters.Add("SITE_DESCRIPTION", $"%{filter}%", SQLType.String);
				parameters.Add("ORDER_TYPE", $"%{filter}%", SQLType.String);
				result = await Task.Run(() => WorkOrderService.Instance.GetWorkOrdersByQuery(query, parameters));
			}
			catch (Exception e)
			{
				ApplicationLogging.LogError("Error getting flexible orders filtered", e);
				result = new List<WorkOrder>();
			}
			ApplicationLogging.LogDebug("Flexible work orders found: " + result.Count);
			return result;
		}
		/// <summary>
		/// Keeps scheduled orders planned from minDate onward whose BIZ_ID is in bizIds. A null
		/// bizIds throws inside the try, so the method returns an empty list.
		/// </summary>
		public static async Task<List<WorkOrder>> GetScheduledWorkOrdersByBizList(long workerId, List<string> bizIds, DateTime minDate)
		{
			List<WorkOrder> result;
			try
			{
				var query = @"FROM WORK_ORDER WO 
                                 INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                 WHERE 
                                    WO.STATUS <> 'FINISHED' AND 
                                    WO.PLANNED_TIME >= @MIN_DATE AND
                                    WO.BIZ_ID IN ({0});";

				// One placeholder per id keeps every value bound: three ids give
				// "@BIZ_ID_0,@BIZ_ID_1,@BIZ_ID_2" inside IN.
				var bizParamNames = bizIds.Select((id, i) => "@BIZ_ID_" + i).ToList();
				// An empty id list would leave "IN ()", so a single empty string literal takes its
				// place and matches only a BIZ_ID equal to ''.
				query = string.Format(query, bizParamNames.Count > 0 ? string.Join(",", bizParamNames) : "''");
				var minDateString = minDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				var parameters = new SQLParameters();
				parameters.Add("WORKER_ID", workerId, SQLType.Int);
				parameters.Add("MIN_DATE", minDateString, SQLType.String);
				// Parameter names follow the same index order as the placeholders built above,
				// without the @ prefix, as WORKER_ID and MIN_DATE are added.
				for (var i = 0; i < bizIds.Count; i++)
					parameters.Add("BIZ_ID_" + i, bizIds[i], SQLType.String);
				result = await Task.Run(() => WorkOrderService.Instance.GetWorkOrdersByQuery(query, parameters));
			}
			catch (Exception e)
			{
				ApplicationLogging.LogError("Error getting flexible orders filtered", e);
				result = new List<WorkOrder>();
			}
			ApplicationLogging.LogDebug("Scheduled work orders found: " + result.Count);
			return result;
		}
		/// <summary>
		/// Flexible counterpart of the method above: it returns orders with no planned time whose
		/// BIZ_ID is in bizIds, using the same placeholder scheme and empty-list handling.
		/// </summary>
		public static async Task<List<WorkOrder>> GetFlexibleWorkOrdersByBizList(long workerId, List<string> bizIds)
		{
			List<WorkOrder> result;
			try
			{
				var query = @"FROM WORK_ORDER WO 
                                 INNER JOIN ROUTE_ORDERS RO ON WO.UNIQUE_ID = RO.WORK_ORDER_ID AND ASSIGNED_WORKER_ID = @WORKER_ID
                                 WHERE 
                                    WO.STATUS <> 'FINISHED' AND 
                                    WO.PLANNED_TIME IS NULL AND
                                    WO.BIZ_ID IN ({0});";

				var bizParamNames = bizIds.Select((id, i) => "@BIZ_ID_" + i).ToList();
				query = string.Format(query, bizParamNames.Count > 0 ? string.Join(",", bizParamNames) : "''");
				var parameters = new SQLParameters();
				parameters.Add("WORKER_ID", workerId, SQLType.Int);
				for (var i = 0; i < bizIds.Count; i++)
					parameters.Add("BIZ_ID_" + i, bizIds[i], SQLType.String);
				result = await Task.Run(() => WorkOrderService.Instance.GetWorkOrdersByQuery(query, parameters));
			}
			catch (Exception e)
			{
				ApplicationLogging.LogError("Error getting flexible orders filtered", e);
				result = new List<WorkOrder>();
			}
			ApplicationLogging.LogDebug("Flexible work orders found: " + result.Count);
			return result;
		}
	}
}
