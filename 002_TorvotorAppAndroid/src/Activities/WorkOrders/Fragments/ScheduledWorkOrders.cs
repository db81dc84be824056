/*
 * Shows the current user's scheduled work orders grouped by date in an expandable list, with
 * pull-to-refresh synchronization, a calendar for jumping to a date, and per-order displacement
 * times computed from GPS fixes. OnCreateView wires the views and the location receiver. OnResume
 * attaches the adapter, loads the orders, and only then subscribes to work-order change events and
 * location broadcasts; OnPause removes both. Every refresh path (resume, swipe, change event) goes
 * through loadWorkOrders. That method fills the adapter on the UI thread and then recomputes
 * displacements into the adapter's Displacements map, which orderSelected forwards to the next
 * activity.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Controls;
using Torvotor.App.Android.Controls.Calendar;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Services.GPS;
using Torvotor.Common;
using Torvotor.Common.Extentions;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Facade.Dto;
using FM.IceLink;
using Android.Support.V4.Widget;
using Torvotor.Core.Service.Impl;

#endregion

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
	public class ScheduledWorkOrders : BaseWorkOrdersFragment
	{
		private WorkOrderGroupAdapter workOrderGroupAdapter;
		private ExpandableListView workOrderListView;
		/// <summary>
		/// swipeRefresher wraps the list and emptyListRefresher the empty state; both start a
		/// forced synchronization.
		/// </summary>
		private SwipeRefreshLayout swipeRefresher, emptyListRefresher;
		private ViewGroup view;
		private LinearLayout calendarView;
		private ExtendedCalendarView exCalendarView;
		private Dialog syncDialog;
        /// <summary>
        /// Created in OnCreateView, registered in OnResume and unregistered in OnPause.
        /// </summary>
        private GPSLocationReceiver locationReceiver;

		public override View OnCreateView(LayoutInflater inflater,
			ViewGroup container, Bundle savedInstanceState)
		{
            locationReceiver = new GPSLocationReceiver(Activity);
            // += appends this handler and keeps any handler the receiver already has.
            locationReceiver.OnLocationChanged += onLocationChanged;

			view = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_scheduled_work_orders, container, false);

			workOrderListView = view.FindViewById<ExpandableListView>(Resource.Id.listViewWorkOrders);
		    workOrderListView.ChildClick += orderSelected;

			workOrderListView.Visibility = ViewStates.Visible;
			workOrderListView.EmptyView = view.FindViewById<TextView>(Resource.Id.emptyStateWorkOrdersTextView);

			swipeRefresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.workOrderListingSwipeRefreshLayout);
			// All four colors of the refresh spinner are gold.
			swipeRefresher.SetColorScheme(Resource.Color.gold, Resource.Color.gold, Resource.Color.gold, Resource.Color.gold);
			swipeRefresher.Refresh += forceSynchornization;

			emptyListRefresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.emptyListSwipeRefreshLayout);
			// Stays hidden until loadWorkOrders finds no orders.
			emptyListRefresher.Visibility = ViewStates.Gone;
			emptyListRefresher.SetColorScheme(Resource.Color.gold, Resource.Color.gold, Resource.Color.gold, Resource.Color.gold);
			emptyListRefresher.Refresh += forceSynchornization;

            var scrollListener = new ScrollListener(swipeRefresher, workOrderListView);
            workOrderListView.SetOnScrollListener(scrollListener);

            initilizeLoadingProgress(view);

			calendarView = view.FindViewById<LinearLayout>(Resource.Id.layoutCalendarView);
			// The calendar must be the first child of the layout, or this cast throws.
			exCalendarView = (ExtendedCalendarView)calendarView.GetChildAt(0);
			exCalendarView.SelectedData += calendarViewSelectedData;
			calendarView.Visibility = ViewStates.Gone;

			customizeActionBar();
			HasOptionsMenu = true;

			return view;
		}

		//this event is specific to the scheduled list
		public EventHandler OnOpenBlockDialog { get; set; }

		public override async void OnResume()
		{
			base.OnResume();

			// The adapter is kept across resumes, so its displacement map survives a pause.
			if (workOrderGroupAdapter == null)
			{
				workOrderGroupAdapter = new WorkOrderGroupAdapter(Activity);
				// This adds the delegate the property holds at this moment. A handler assigned to
				// the property afterwards never reaches the adapter, and a null value adds
				// nothing.
				workOrderGroupAdapter.OnOpenBlockDialog += OnOpenBlockDialog;
			}

			workOrderListView.SetAdapter(workOrderGroupAdapter);

			await loadWorkOrders();
			// Paused during the load: OnPause has run already and would not undo what follows.
			if (!IsResumed)
				return;

		    TorvotorApp.Runtime.WorkOrderAckService.OnWorkOrderChanged += OnWorkOrderChanged;

            IntentFilter locationFilter = new IntentFilter("GPSLocationService");
            Activity.RegisterReceiver(locationReceiver, locationFilter);
		}

		public override void OnPause()
		{
			base.OnPause();
		    TorvotorApp.Runtime.WorkOrderAckService.OnWorkOrderChanged -= OnWorkOrderChanged;
            // Unregistering can also fail when OnResume returned before registering, because the
            // fragment was paused during the load.
            try
            {
                Activity.UnregisterReceiver(locationReceiver);
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                // we ignore exception, as locationReciever was Unregistered already
            }
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.dashboard_work_order, menu);

			var item = menu.FindItem(Resource.Id.calendar);
			var actionView = item.ActionView;

			var imageButton = actionView.FindViewById<ImageButton>(Resource.Id.action_calendar);
			imageButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.shape_circle_gold));
			// The calendar button toggles the calendar panel over the list.
			imageButton.Click += toggleCalendarView;

			base.OnCreateOptionsMenu(menu, inflater);
		}

		/// <summary>
		/// Requires OnResume to have created the adapter first.
		/// </summary>
		public void NotifyDataSetChanged()
		{
			workOrderGroupAdapter.NotifyDataSetChanged();
		}

		private async void forceSynchornization(object sender, EventArgs e)
		{
		    var response = await TorvotorApp.Synchronize();
		    switch (response)
		    {
		        // Every code other than UnableAuthenticateUser reloads the list. The Activity
		        // check skips the reload once the fragment has been detached during the sync.
		        default:
		            if (Activity != null)
		            {
		                await loadWorkOrders();
		                swipeRefresher.Refreshing = false;
		                emptyListRefresher.Refreshing = false;
		            }
		            break;

		        case SynchronizeResponseCode.UnableAuthenticateUser:

              // OK logs the user out and Cancel only dismisses the dialog.
              syncDialog = DialogHelper.CreateConfirmationDialog(Activity, Resource.String.SessionExpired, Resource.String.RelaunchTheApplicationAndLogInAgain, Resource.String.Ok, Resource.String.Cancel, forceToLogOut, (sen, ev) => { syncDialog.Dismiss(); });
		            syncDialog.Show();
		            swipeRefresher.Refreshing = false;
		            emptyListRefresher.Refreshing = false;
		            break;
		    }
		}

		private void forceToLogOut(object sender, EventArgs e)
		{
			syncDialog.Dismiss();
            // Stores "true" under this key before handing control to the host's logout.
            AppSettingsService.Instance.UpdateSetting("initialsync.force", "true");
			// The host activity must be a MainMenuActivity.
			MainMenuActivity mainMenu = (MainMenuActivity)Activity;
			mainMenu.ForceToLogOut();
		}

		private async Task<List<WorkOrder>> loadWorkOrders()
		{
			// Fetches the user's scheduled orders relative to the current UTC time, sorted by
			// date.
			var scheduledWorkOrders = await WorkOrderHelper.GetScheduledWorkOrdersSortedByDate(TorvotorApp.AppContext.User.UniqueId, DateTime.UtcNow);

            if (scheduledWorkOrders.Count == 0)
            {
                // When the host switches to the non-scheduled fragment, the method returns at once
                // and leaves the views and displacements untouched. Otherwise the empty list is
                // shown here.
                var changeFragment = ((MainMenuActivity)Activity).GoToNonScheduledFragment(false);
                if (changeFragment) 
                    return scheduledWorkOrders;
            }

            var workOrderGroups = WorkOrderHelper.GroupWorkOrdersByDate(scheduledWorkOrders);

		    // View and adapter updates are posted to the UI thread, whatever thread the caller
		    // resumed on.
		    Activity.RunOnUiThread(() =>
		    {
                // Exactly one of the two refreshers is visible: the list's when there are orders,
                // the empty one otherwise.
                emptyListRefresher.Visibility = scheduledWorkOrders.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
                swipeRefresher.Visibility = scheduledWorkOrders.Count > 0 ? ViewStates.Visible : ViewStates.Gone;

                workOrderGroupAdapter.setWorkOrders(workOrderGroups, scheduledWorkOrders);
                ExpandGroups();
            });

		    await calculateDisplacementTimeForOrders();

            return scheduledWorkOrders;
		}

		/// <summary>
		/// With the default of 3 and two groups, only groups 0 and 1 are expanded.
		/// </summary>
		private void ExpandGroups(int count = 3)
		{
			// expand only the first 'count' groups
			for (int i = 0; i < count && i < workOrderGroupAdapter.WorkOrderGroups.Count; i++)
			{
				workOrderListView.ExpandGroup(i);
			}
		}

		private void toggleCalendarView(object sender, EventArgs eventArgs)
		{
			if (calendarView.Visibility == ViewStates.Gone)
			{
				// The calendar is rebuilt on each opening, so it reflects the orders from the
				// latest load.
				populateCalendar();
				calendarView.Visibility = ViewStates.Visible;
				return;
			}
			calendarView.Visibility = ViewStates.Gone;
		}

		private void calendarViewSelectedData(object sender, ExtendedCalendarView.CalerndarEventArgs e)
		{
			calendarView.Visibility = ViewStates.Gone;

			// The loop does not break, so when several groups share the date, the last match is
			// selected.
			for (int i = 0; i < workOrderGroupAdapter.GroupCount; ++i)
			{
				var workOrderGroup = workOrderGroupAdapter.GetOrderGroup(i);
				if (workOrderGroup.Date.Date == e.SelectedDate.Date)
				{
					workOrderListView.SetSelection(i);
				}
			}
		}

		private void orderSelected(object sender, ExpandableListView.ChildClickEventArgs child)
		{
            // Clicks from a blocked user are ignored.
            if (!WorkerHelper.IsBlocked(TorvotorApp.AppContext.User))
            {
                // Positions index the adapter's groups directly, so they must match the order the
                // list shows.
                var workOrder = workOrderGroupAdapter.WorkOrderGroups[child.GroupPosition].Orders[child.ChildPosition];
                var bizId = workOrder.BizId;

                var intent = new Intent(Activity, typeof(StartWorkOrderActivity));
                intent.PutExtra("WORK_ORDER_BIZ_ID", bizId);
                // The extra is sent only when a displacement has been computed, as the TimeSpan's
                // string form.
                if (workOrderGroupAdapter.Displacements.ContainsKey(workOrder.BizId))
                {
                    intent.PutExtra("DISPLACMENT_TIME", workOrderGroupAdapter.Displacements[workOrder.BizId].ToString());
                }
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                AnimatorHelper.SlideIn(Activity);
            }
		}

        private async void OnWorkOrderChanged(List<string> workOrdersBizId)
        {
            ApplicationLogging.LogDebug("ScheduledWorkOrders :: OnWorkOrderChanged");
            try
            {
                var scheduledWorkOrders = await loadWorkOrders();

                // loadWorkOrders has already recomputed displacements. A second pass runs only if
                // at least one changed ID belongs to a scheduled order.
                var intersect = scheduledWorkOrders.Select(x => x.BizId).Intersect(workOrdersBizId);
                if (intersect.Any())
                {
                    ApplicationLogging.LogDebug("ScheduledWorkOrders :: There are new work orders");
                    await calculateDisplacementTimeForOrders();
                }
            }
            catch (Exception e)
            {
                ApplicationLogging.LogError("ScheduledWorkOrders :: OnWorkOrderChanged", e);
            }
        }

		private void populateCalendar()
		{
			// Duplicates are removed on the full date and time. Orders at 09:00 and 14:00 on the
			// same day produce two events, and two orders at 09:00 produce one.
			var dates = workOrderGroupAdapter.WorkOrders.Select(x => x.PlannedTime)
				.Where(ev => ev.HasValue)
				.GroupBy(y => y.Value)
				.Select(z => z.First())
				.ToList();

			// Each distinct time becomes a green calendar event.
			var events = dates.Select(e => new Event(1, e.Value, e.Value) {Color = Event.COLOR_GREEN}).ToList();

			exCalendarView.Adapter.Events = events;
		}

        /// <summary>
        /// Invoked by the location receiver for each broadcast fix.
        /// </summary>
        private async void onLocationChanged(Location location)
        {
            await calculateDisplacementTimeForOrders(location);
        }

        private async Task calculateDisplacementTimeForOrders(Location location = null)
        {
            // A new fix is stored app-wide. Without one, the last stored location is used, and
            // nothing is computed if no location is known.
            if (location != null)
            {
                TorvotorApp.Location = location.ToCoordinade();
            }
            if (TorvotorApp.Location != null)
            {
                foreach (var order in workOrderGroupAdapter.WorkOrders)
                {
                    // Needs both coordinates and a planned time that is now or past. A null
                    // planned time fails this comparison, which makes the .Value below reachable
                    // only when it is set.
                    if (order.LocationLatitude != null
                        && order.LocationLongitude != null
                        && DateTime.Now >= order.PlannedTime)
                    {
                        var routeInfo = await MapHelper.GetRouteInfo(TorvotorApp.Location, order.LocationLatitude.Value,
                            order.LocationLongitude.Value);

                        var routeTime = routeInfo.RouteTimeSpan;
                        if (routeTime.HasValue)
                        {
                            TimeSpan displacement;

                            // The destination address is geocoded so it can be checked against the
                            // route path.
                            var destinationLocation = await LocationHelper.GeocodeLocationFaster(order.DestinationAddress);

                            var hasDestiantionValidCoords = destinationLocation != null
                                 && LocationHelper.IsValid(destinationLocation.Latitude,
                                     destinationLocation.Longitude);

                            // A valid destination lying on the route's path gives a displacement
                            // of zero.
                            var isInIntersection = hasDestiantionValidCoords
                                && PolyUtil.IsLocationOnPath(destinationLocation, routeInfo.RouteSegments);

                            if (isInIntersection)
                            {
                                displacement = TimeSpan.Zero;
                                workOrderGroupAdapter.Displacements[order.BizId] = TimeSpan.Zero;
                            }
                            else
                            {
                                var timeOnLocation = await WorkTimeHelper.TimeOnLocation(order.BizId);

                                // Planned time minus route time, minus now plus time already on
                                // location. For example, planned 10:00, route 20 min, now 10:05
                                // and 5 min on location gives 9:40 − 10:10 = −30 min.
                                displacement = order.PlannedTime.Value.AddMilliseconds(-routeTime.Value.TotalMilliseconds) -
                                    DateTime.Now.AddMilliseconds(timeOnLocation.TotalMilliseconds);

                                workOrderGroupAdapter.Displacements[order.BizId] = displacement;
                            }



                            // A fragment detached during the lookups has no activity left to refresh.
                            Activity?.RunOnUiThread(() => workOrderGroupAdapter.NotifyDataSetChanged());

                            foreach (var wo in workOrderGroupAdapter.WorkOrders)
                            {
                                // Null for an order with no planned time, which the test below then
                                // leaves alone.
                                var displace = wo.PlannedTime - DateTime.Now;

                                if (wo.PlannedTime > DateTime.Now && displace < displacement)
                                {
                                    order.PlannedTime = wo.PlannedTime.Value.AddSeconds(1);
                                }
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Sets the scheduled title and event icon. The home icon is shown without the up arrow.
		/// </summary>
		protected override void customizeActionBar()
		{
			Activity.ActionBar.SetTitle(Resource.String.ScheduledWorkOrderTitle);
			Activity.ActionBar.SetIcon(Resource.Drawable.ic_event);
			Activity.ActionBar.SetDisplayUseLogoEnabled(true);
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(false);
			Activity.ActionBar.SetDisplayShowHomeEnabled(true);
		}
	}
}
