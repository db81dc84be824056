/*
 * Feeds a list view with work orders, one row each, showing the site name, full address, type
 * caption, expected duration and, when known, the distance to the site. Callers replace or append
 * the held list, and every change calls NotifyDataSetChanged so the list redraws. Setting
 * Distances stores a meter value per site id and reorders the held list nearest first. GetView
 * later reads that same map to show each row's distance. The WorkOrders property hands out the
 * live internal list, so edits made through it do not notify the view.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;
using System.Linq;
using Torvotor.App.Android.Helpers;

namespace Torvotor.App.Android.Adapters
{
	internal class FlexibleWorkOrderAdapter : BaseAdapter<WorkOrder>
	{
		Context context;
		/// <summary>
		/// Owned by the adapter: SetWorkOrders copies the elements in, so later changes to the
		/// caller's list are not seen here.
		/// </summary>
		List<WorkOrder> workOrders = new List<WorkOrder>();
		/// <summary>
		/// Site BizId to distance in meters; filled only by the Distances setter and kept across
		/// SetWorkOrders and AddWorkOrders until the next non-empty map arrives.
		/// </summary>
		private Dictionary<String,int> distances = new Dictionary<string, int>();

		public FlexibleWorkOrderAdapter(Context context) : base()
		{
			this.context = context;
		}

		public void SetWorkOrders(List<WorkOrder> workOrders)
		{
			this.workOrders.Clear();
			this.workOrders.AddRange(workOrders);
			NotifyDataSetChanged();
		}

		/// <summary>
		/// Appended orders are not placed by distance; they stay at the end until Distances is set
		/// again.
		/// </summary>
		public void AddWorkOrders(List<WorkOrder> workOrders)
		{
			this.workOrders.AddRange(workOrders);
			NotifyDataSetChanged();
		}

		/// <summary>
		/// The id is the row position, so it changes whenever the list is reordered or replaced.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Rows are recycled, so every text and visibility must be set on each call; otherwise a
		/// reused row keeps values from the order it showed before.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = workOrders.ElementAt (position);
			View view = convertView;
			if (view == null) // otherwise create a new one
			{
				var inflater = LayoutInflater.From(context);
				view = inflater.Inflate(Resource.Layout.list_workorder_item, null);
			}

			view.SetBackgroundResource(Resource.Drawable.list_item);

			Site workOrderSite = item.TargetSite;

			string siteName = string.Empty;
			string siteAddress = string.Empty;

			if(workOrderSite != null)
			{
				siteName = workOrderSite.Description;
				siteAddress = StringHelper.GetCompleteAddress(workOrderSite);
			}

			var textViewSite = view.FindViewById<TextView>(Resource.Id.siteTextView);
			textViewSite.Text = siteName;
			textViewSite = view.FindViewById<TextView>(Resource.Id.addressTextView);
			textViewSite.Text = siteAddress;
			textViewSite = view.FindViewById<TextView>(Resource.Id.workorderTypeTextView);
			// A null WorkOrderType throws here.
			textViewSite.Text = item.WorkOrderType.Caption;
			textViewSite = view.FindViewById<TextView>(Resource.Id.ExpectedDurationTextView);

			var neededTime = item.WorkOrderType.MinTime;
			
			if(neededTime.HasValue)
			{
				// Whole hours, days included: 1500 minutes (25 h) shows as "25:00 h".
				TimeSpan time = TimeSpan.FromMinutes(item.WorkOrderType.MinTime.Value);
				// Example: 95 minutes gives TotalHours 1.58, cut to 1, and Minutes 35, so the text
				// is "<label>: 01:35 h".
				textViewSite.Text = string.Format("{0}: {1:00}:{2:00} h", context.Resources.GetString(Resource.String.expected_duration), (int)time.TotalHours, time.Minutes);
			}
			else
			{
				// A reused row may still show the duration of the order it showed before.
				textViewSite.Text = string.Empty;
			}
		
			textViewSite = view.FindViewById<TextView> (Resource.Id.distanceTextView);
			// Hidden first; it is shown again only when the map has a non-zero distance for this
			// site, so a distance of 0 stays hidden.
			textViewSite.Visibility = ViewStates.Gone;
			if(workOrderSite != null && distances.ContainsKey(item.TargetSite.BizId))
			{
				var distanceInMeters = distances [item.TargetSite.BizId];
				if (distanceInMeters!= 0) 
				{
					var meters = System.Convert.ToInt32 (distanceInMeters);
					var kilometers = meters*0.001;
					// Example: 850 gives "850m"; 1234 gives 1.234 km and shows as "1.23km", with
					// the decimal sign of the current culture.
					var distanceString = kilometers < 1 ? string.Format ("{0}m", meters) : string.Format ("{0:0.00}km", kilometers);
					textViewSite.Text = distanceString;
					textViewSite.Visibility = ViewStates.Visible;
				}
			}

			return view;
		}

		public List<WorkOrder> WorkOrders
		{
			get { return this.workOrders; }
		}

		#region implemented abstract members of BaseAdapter

		public override int Count
		{
			get
			{
				return workOrders.Count;
			}
		}

		/// <summary>
		/// A position outside 0..Count-1 throws ArgumentOutOfRangeException.
		/// </summary>
		public override global::Torvotor.Core.DataAccess.Model.WorkOrder this[int position]
		{
			get
			{
				return workOrders[position];
			}
		}

		#endregion

		/// <summary>
		/// Set-only. A null or empty map is ignored, which leaves both the list order and the old
		/// distances unchanged.
		/// </summary>
		public Dictionary<String,int> Distances
		{
			set
			{
				if(value != null && value.Keys.Count > 0)
				{
					var sortedList = value.ToList();
					// Ascending by meters; List.Sort is not stable, so sites with equal distances
					// may come in either order.
					sortedList.Sort((firstPair, nextPair) => {
						return firstPair.Value.CompareTo(nextPair.Value);
					} );
					var sortedWorkOrders = new List<WorkOrder>();
					distances.Clear();
					foreach(var pair in sortedList)
					{
						distances.Add(pair.Key,pair.Value);
						// Several orders at one site stay together in their original relative
						// order.
						var selWorkOrder = workOrders.Where(x => x.TargetSite != null && x.TargetSite.BizId == pair.Key);
						// Example: map {A:500, B:200} with list [a1, x, b1, a2] builds [b1, a1,
						// a2], and the line below appends x.
						sortedWorkOrders.AddRange(selWorkOrder);
					}
					// Orders with no site, or whose site is missing from the map, follow in their order.
					sortedWorkOrders.AddRange(workOrders.Where(x => !sortedWorkOrders.Contains(x)).ToList());
					workOrders.Clear();
					workOrders.AddRange(sortedWorkOrders);
					NotifyDataSetChanged();
				}
			}
		}

	}
}
