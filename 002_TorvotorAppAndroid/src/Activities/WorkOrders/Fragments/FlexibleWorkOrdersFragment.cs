/*
 * Shows the current user's flexible work orders in a list, with map markers for their target
 * sites. On resume, the adapter is cleared and a full search runs, narrowed by the filter's text,
 * work order type and duration when the filter is initialized. Only after that load, and only if
 * the fragment is still resumed, does it subscribe to work order change notifications; it
 * unsubscribes on pause. Each notification reruns the search and reloads the list, while endless
 * scrolling calls LoadData to append orders the list doesn't show yet. A tap opens an order, and a
 * long press focuses the map on its site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Controls;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Model;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    /// <summary>
    /// The list and the map both read from workOrderAdapter.WorkOrders, so markers and list rows
    /// stay in step after each search.
    /// </summary>
    public class FlexibleWorkOrdersFragment : BaseWorkOrdersWithMapFragment, IEndlessListener
    {
        ViewGroup view;
        ListView workOrderListView;
        TextView emptyListTextView;
        FlexibleWorkOrderAdapter workOrderAdapter;

        #region Life Cycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = (ViewGroup)inflater.Inflate(Resource.Layout.FlexibleWorkOrdersLayout, container, false);

            workOrderListView = view.FindViewById<ListView>(Resource.Id.flexibleWorkOrderListView);
            workOrderListView.ItemClick += orderSelected;
            // A long press moves the map instead of opening the order.
            workOrderListView.ItemLongClick += focusWorkOrder;
            workOrderListView.Visibility = ViewStates.Visible;
            
            emptyListTextView = view.FindViewById<TextView>(Resource.Id.flexibleWorkOrderListEmpty);
            // The empty-list text stays hidden until a search finishes with no orders.
            emptyListTextView.Visibility = ViewStates.Gone;

            initilizeLoadingProgress(view);
            
            customizeActionBar();

            // Passes the inflated layout on to the OnCreateView(ViewGroup) overload after the
            // list, empty text and action bar are set up.
            OnCreateView(view);

            return view;
        }

        public override async void OnResume()
        {
            base.OnResume();

            // The adapter is created once and reused on later resumes. It is emptied so that the
            // reload does not show stale rows during the search.
            if (workOrderAdapter == null)
            {
                workOrderAdapter = new FlexibleWorkOrderAdapter(Activity);
            }
            workOrderAdapter.WorkOrders.Clear();
            workOrderListView.Adapter = workOrderAdapter;

            showLoadingProgress(true);
            await advancedSearch(Filter, true, CurrentLocation);
            showLoadingProgress(false);
            // Paused during the load: OnPause has run already and would not unsubscribe.
            if (!IsResumed)
                return;

            // Subscribing after the load keeps change notifications from starting a second search
            // while the first is still running.
            TorvotorApp.Runtime.WorkOrderAckService.OnWorkOrderChanged += OnWorkOrderChanged;
        }

        public override void OnPause()
        {
            base.OnPause();

            // Removing a handler that was never added leaves the event unchanged, so pausing
            // before the first load ends is harmless.
            TorvotorApp.Runtime.WorkOrderAckService.OnWorkOrderChanged -= OnWorkOrderChanged;
        }

        #endregion

        #region Background Operations

        /// <summary>
        /// With reloadList true, the results replace the list. With false, only orders whose BizId
        /// is not already listed are appended. The location defaults to null, which the change
        /// handler relies on.
        /// </summary>
        protected override async System.Threading.Tasks.Task advancedSearch(SearchFilter filter, bool reloadList, Location location = null)
        {
            List<WorkOrder> flexibleWorkOrders;
            // An uninitialized filter ignores text, type and duration and fetches every flexible
            // order for the user.
            if (filter.IsInitialize) 
            {
                if (filter.IsFilterTextSet)
                {
                    flexibleWorkOrders = await WorkOrderHelper.GetFlexibleWorkOrders(TorvotorApp.AppContext.User.UniqueId, filter.FilterText, location);
                }
                else
                {
                    flexibleWorkOrders = await WorkOrderHelper.GetFlexibleWorkOrders(TorvotorApp.AppContext.User.UniqueId, location);
                }

                if(filter.IsWorkOrderTypeSet)
                {
                    // Keeps only the orders whose type the filter accepts.
                    flexibleWorkOrders = flexibleWorkOrders.Where(wo => filter.CheckWorkOrderType(wo.WorkOrderType)).ToList();
                }

                if (filter.IsDurationSet )
                {
                    // A type with no MinTime has no duration to match. The duration filter runs
                    // after the type filter, so it only sees orders that passed the type filter.
                    flexibleWorkOrders = flexibleWorkOrders.Where(wo => wo.WorkOrderType.MinTime.HasValue && filter.CheckDuration(wo.WorkOrderType.MinTime.Value)).ToList();
                }
            }
            else
            {
                flexibleWorkOrders = await WorkOrderHelper.GetFlexibleWorkOrders(TorvotorApp.AppContext.User.UniqueId, location);
            }

            // Adapter and view changes are posted to the UI thread because the search may finish
            // on another thread.
            Activity.RunOnUiThread(() =>
            {
                if (reloadList)
                {
                    this.workOrderAdapter.SetWorkOrders(flexibleWorkOrders);
                }
                else
                {
                    // Loading more appends only the orders that the list doesn't show yet.
                    flexibleWorkOrders = flexibleWorkOrders.Where(wo => workOrderAdapter.WorkOrders.All(shown => shown.BizId != wo.BizId)).ToList();
                    if (flexibleWorkOrders.Count != 0)
                    {
                        this.workOrderAdapter.AddWorkOrders(flexibleWorkOrders);
                    }
                }
                
                // With zero orders, the empty text is visible and the list is gone. With any
                // orders, it is the other way round.
                emptyListTextView.Visibility = workOrderAdapter.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
                workOrderListView.Visibility = workOrderAdapter.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                // Markers are redrawn from the whole adapter list after each reload or append.
                showSiteMarkers();
            });

        }

        #endregion

        #region Event Handlers

        void orderSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The click position indexes the adapter's list directly, so it assumes the rows map
            // one-to-one to WorkOrders.
            WorkOrder workOrder = workOrderAdapter.WorkOrders[e.Position];
            if (workOrder != null)
            {
                var intent = new Intent(Activity, typeof(StartWorkOrderActivity));
                intent.PutExtra("WORK_ORDER_BIZ_ID", workOrder.BizId);
                // ClearTop reuses an existing StartWorkOrderActivity in the back stack and closes
                // the activities above it.
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                AnimatorHelper.SlideIn(Activity);
            }
        }

        async void focusWorkOrder(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            WorkOrder workOrder = workOrderAdapter.WorkOrders[e.Position];
            // Orders without a target site have nothing to focus on, so a long press on them does
            // nothing.
            if (workOrder != null && workOrder.TargetSite != null)
            {
                await MapHelper.FocusSite(Activity, map, workOrder.TargetSite, false);
            }
        }

        /// <summary>
        /// Reloads the list when the ack service reports changed orders. The search is started
        /// without a location.
        /// </summary>
        void OnWorkOrderChanged(List<string> workOrdersBizId)
        {
            ApplicationLogging.LogDebug("FlexibeWorkOrdersFragment :: OnWorkOrderChanged");

            try
            {
                // The task is not awaited. The catch below only sees exceptions thrown before the
                // task is returned; a failure inside the search is logged by the continuation.
                advancedSearch(Filter, true).ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        ApplicationLogging.LogError("FlexibeWorkOrdersFragment :: OnWorkOrderChanged", t.Exception);
                        return;
                    }
                    List<WorkOrder> workOrders = workOrderAdapter.WorkOrders;
                    // Matches the changed BizIds against the listed orders. The match is only
                    // logged.
                    var newWorkorders = workOrders.Select(x => x.BizId).Intersect(workOrdersBizId);
                    if (newWorkorders.Any())
                    {
                        ApplicationLogging.LogDebug("FlexibeWorkORdersFragment :: There are new work orders");
                        
                    }
                });   
            }
            catch (Exception ex)
            {
                ApplicationLogging.LogError("FlexibeWorkOrdersFragment :: OnWorkOrderChanged", ex);
            }
        }

        async void showSiteMarkers()
        {
            // Shows one marker per site. Null sites are dropped, and duplicates by BizId keep
            // their first entry, so three orders at two sites give two markers. The result is
            // stored in latLngs.
            latLngs = await MapHelper.ShowMarkers(Activity, map, workOrderAdapter.WorkOrders.Select(x => x.TargetSite).Where(s => s != null).GroupBy(y => y.BizId).Select(z => z.First()).ToList());
            // The user's location is set up only after the markers are placed.
            initializeMyLocation();
        }

        #endregion

        #region Base Methods

        protected override Dictionary<string, int> calculateDistances(Location location)
        {
            // The adapter gets the same distance map the base class computes, so rows can show
            // distances per key.
            Dictionary<string, int> distances = base.calculateDistances(location);
            workOrderAdapter.Distances = distances;
            return distances;
        }

        protected override void customizeActionBar()
        {
            //Change the title
            this.Activity.ActionBar.SetTitle(Resource.String.myWorkOrders_FlexibleWorkOrders);
            //Change the icon
            this.Activity.ActionBar.SetIcon(Resource.Drawable.djangoworker_logo_home);
            // Shows the logo as the home icon without an up arrow.
            this.Activity.ActionBar.SetDisplayUseLogoEnabled(true);
            this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(false);
            this.Activity.ActionBar.SetDisplayShowHomeEnabled(true);
        }

        #endregion

        #region IEndlessListener

        /// <summary>
        /// Endless scrolling calls this. It passes reloadList false, so the list grows instead of
        /// being replaced.
        /// </summary>
        public async void LoadData()
        {
            showLoadingProgress(true);
            await advancedSearch(Filter, false, CurrentLocation);
            showLoadingProgress(false);
        }

        #endregion
    }
}
