using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Controls;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Model;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    /// <summary>
    /// A work-order page with a map. Subclasses load their list in advancedSearch, put its sites on
    /// the map into latLngs and then call initializeMyLocation, which marks the worker and hands the
    /// distances to calculateDistances. The search menu item asks for a text, a work order type and
    /// a duration range, unless the page disabled the search.
    /// </summary>
    public abstract class BaseWorkOrdersWithMapFragment : BaseWorkOrdersFragment
    {
        private MapView mapView;
        private bool advancedSearchEnabled = true;

        protected GoogleMap map;

        /// <summary>
        /// By site BizId; null for a site that could not be placed.
        /// </summary>
        protected Dictionary<string, LatLng> latLngs = new Dictionary<string, LatLng>();

        protected SearchFilter Filter = new SearchFilter { WorkOrderType = new WorkOrderType() };

        /// <summary>
        /// The last fix the device knows, or null.
        /// </summary>
        protected Location CurrentLocation
        {
            get
            {
                var locationManager = (LocationManager)Activity.GetSystemService(Context.LocationService);
                return locationManager.GetLastKnownLocation(LocationManager.GpsProvider) ?? locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
            }
        }

        /// <summary>
        /// The layout must contain mapView. A page that is an IEndlessListener gets the loads of
        /// the EndlessListView among the layout's children.
        /// </summary>
        protected void OnCreateView(ViewGroup view)
        {
            HasOptionsMenu = true;
            for (int i = 0; i < view.ChildCount; i++)
            {
                var endlessList = view.GetChildAt(i) as EndlessListView;
                if (endlessList != null)
                    endlessList.EndlessListener = this as IEndlessListener;
            }
            mapView = view.FindViewById<MapView>(Resource.Id.mapView);
            mapView.OnCreate(null);
            map = mapView.Map;
        }

        public override void OnResume()
        {
            base.OnResume();
            mapView.OnResume();
        }

        public override void OnPause()
        {
            mapView.OnPause();
            base.OnPause();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.menu_search || !advancedSearchEnabled)
                return base.OnOptionsItemSelected(item);

            var searchView = Activity.LayoutInflater.Inflate(Resource.Layout.SearchDialog, null);
            var typeSpinner = searchView.FindViewById<Spinner>(Resource.Id.searchWorkOrderType);
            // The first entry has no BizId, so it sets no type filter.
            var types = new List<WorkOrderType> { new WorkOrderType { Caption = Resources.GetString(Resource.String.search_all_types) } };
            types.AddRange(WorkOrderService.Instance.GetWorkOrderTypes());
            typeSpinner.Adapter = new OperationTypeAdapter(Activity, types);

            new AlertDialog.Builder(Activity)
                .SetTitle(Resource.String.search_title)
                .SetView(searchView)
                .SetPositiveButton(Resource.String.Ok, async (sender, e) =>
                {
                    int durationFrom, durationTo;
                    int.TryParse(searchView.FindViewById<EditText>(Resource.Id.searchDurationFrom).Text, out durationFrom);
                    int.TryParse(searchView.FindViewById<EditText>(Resource.Id.searchDurationTo).Text, out durationTo);
                    Filter.FilterText = searchView.FindViewById<EditText>(Resource.Id.searchText).Text;
                    Filter.WorkOrderType = ((OperationTypeAdapter)typeSpinner.Adapter).GetWorkOrderType(typeSpinner.SelectedItemPosition);
                    Filter.DurationFrom = durationFrom;
                    Filter.DurationTo = durationTo;

                    showLoadingProgress(true);
                    await advancedSearch(Filter, true, CurrentLocation);
                    showLoadingProgress(false);
                })
                .SetNegativeButton(Resource.String.Cancel, (sender, e) => { })
                .Create()
                .Show();
            return true;
        }

        protected abstract Task advancedSearch(SearchFilter filter, bool reloadList, Location location = null);

        /// <summary>
        /// For pages whose list has no search: the search menu item is then ignored.
        /// </summary>
        protected void disableAdvancedSearch()
        {
            advancedSearchEnabled = false;
        }

        /// <summary>
        /// Marks the worker's last known position on the map and calculates the distances to the
        /// sites in latLngs; without a position nothing is done.
        /// </summary>
        protected async void initializeMyLocation()
        {
            var location = CurrentLocation;
            if (location != null)
            {
                await MapHelper.ShowCurrentLocationMarkers(Activity, map, location);
                calculateDistances(location);
            }
        }

        /// <summary>
        /// Metres from the location to each site in latLngs, by site BizId; 0 for a site with no
        /// position.
        /// </summary>
        protected virtual Dictionary<string, int> calculateDistances(Location location)
        {
            var results = new float[1];
            return latLngs.ToDictionary(pair => pair.Key, pair =>
            {
                if (pair.Value == null)
                    return 0;
                Location.DistanceBetween(location.Latitude, location.Longitude, pair.Value.Latitude, pair.Value.Longitude, results);
                return (int)results[0];
            });
        }
    }
}
