/*
 * Lists customer sites, with map markers, and routes a tapped site either to its installations
 * screen or to starting an unscheduled work order. Each OnResume reloads the sites, filtered by
 * the search text when one is set, hands them to the list adapter and places one marker per site
 * on the map. A tap on a site without installations opens a dialog, and the dialog's confirm
 * callback reads its spinners and opens the end-work-order screen. The tapped site and the open
 * dialog are kept in fields so that the callback can reach them.
 */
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
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using Torvotor.App.Android.Activities.WorkOrders;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Model;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
	public class NonScheduledWorkOrdersFragment : BaseWorkOrdersWithMapFragment
	{
		ViewGroup view;
		ListView siteListView;
		SiteAdapter siteAdapter;
		/// <summary>
		/// Set in siteSelected and read back in doStartOperation, so the dialog's callback acts on
		/// the site that opened it.
		/// </summary>
		Dialog startOperationDialog;
		Site selectedSite;
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Without this flag Android never calls OnCreateOptionsMenu for the fragment, and the
			// search item would stay visible.
			HasOptionsMenu = true;
			
			view = (ViewGroup)inflater.Inflate(Resource.Layout.Sites, container, false);
			siteAdapter = new SiteAdapter(Activity);
			siteListView = view.FindViewById<ListView>(Resource.Id.list_sites);

			siteListView.ItemClick += siteSelected;
			siteListView.ItemLongClick += focusSite;

			siteListView.Adapter = siteAdapter;
			initilizeLoadingProgress(view);
			customizeActionBar();
			OnCreateView(view);
			disableAdvancedSearch();
			return view;
		}

		public async override void OnResume()
		{
			base.OnResume();
			
			showLoadingProgress(true);
			// The await ends once the site list is handed over, because reloadSitesListView is
			// async void. Markers may still be loading when the progress indicator is hidden.
			await advancedSearch(Filter, true, CurrentLocation);
			showLoadingProgress(false);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// The item is hidden before the base call, so the base menu handling runs with it
			// already invisible.
			menu.FindItem(Resource.Id.menu_search).SetVisible(false);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		void siteSelected(object sender, AdapterView.ItemClickEventArgs e)
		{
			selectedSite = siteAdapter [e.Position];
			
			// Sites with installations go to their own screen. Only sites with none offer a direct
			// non-scheduled operation.
			if(selectedSite.Installations.Count > 0)
			{
				Intent intent = new Intent(Activity, typeof(SiteInstallationsActivity));
				intent.PutExtra("SITE_BIZ_ID", selectedSite.BizId);
				StartActivity(intent);
				AnimatorHelper.SlideIn(Activity);
			}
			else
			{
				List<WorkOrderType> workOrderTypes = WorkOrderService.Instance.GetWorkOrderTypes().ToList();
				startOperationDialog = DialogHelper.StartNonScheduledOperationDialog(Activity, workOrderTypes, doStartOperation);
				startOperationDialog.Show();
			}
		}

		void doStartOperation(object sender, EventArgs e)
		{
			Spinner spinnerOperation = startOperationDialog.FindViewById<Spinner>(Resource.Id.spinner_type);
			Spinner spinnerReason = startOperationDialog.FindViewById<Spinner>(Resource.Id.spinner_execution_reason);

			WorkOrderType workOrderType = ((OperationTypeAdapter)spinnerOperation.Adapter).GetWorkOrderType(spinnerOperation.SelectedItemPosition);
			WorkOrderTaskData reason = ((OperationTypeReasonAdapter)spinnerReason.Adapter).GetWorkOrderTaskData(spinnerReason.SelectedItemPosition);
			// A missing reason is sent as an empty string, so EXECUTION_REASON is never null.
			string selectedReason = reason == null ? string.Empty : reason.Caption;

			startOperationDialog.Dismiss();
	
			Intent intent = new Intent (Activity, typeof(EndWorkOrderActivity));	
			intent.PutExtra ("SITE_BIZ_ID", selectedSite.BizId);
			intent.PutExtra ("WORK_ORDER_TYPE_BIZ_ID", workOrderType.BizId);
			intent.PutExtra ("EXECUTION_REASON", selectedReason);
			// SingleTop reuses an EndWorkOrderActivity already at the top of the task instead of
			// stacking a second one.
			intent.AddFlags (ActivityFlags.SingleTop);
			
			StartActivity(intent);
			AnimatorHelper.SlideIn(Activity);
		}

		async void focusSite(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			Site site = siteAdapter [e.Position];
			await MapHelper.FocusSite(Activity, map, site, false);
		}

		async void reloadSitesListView(List<Site> sites)
		{
			// Recargar los pines en el mapa
			Activity.RunOnUiThread(() => siteAdapter.SetSites(sites));
			// The returned positions are stored in latLngs before initializeMyLocation runs.
			latLngs = await MapHelper.ShowMarkers(Activity, map, sites);
			
			initializeMyLocation();
		}

		protected async override Task advancedSearch(SearchFilter filter, bool reloadList, Location location = null)
		{
			IList<Site> sites;

			// Both conditions are required. An uninitialized filter falls back to the unfiltered
			// site list, even if it holds text.
			if(filter.IsInitialize && filter.IsFilterTextSet)
				// Carga todos los sites filtrados
				sites = await CustomerHelper.GetSites(filter.FilterText, location);
			else
				// Carga todos los sites sin filtrar
				sites = await CustomerHelper.GetSites(location);

			reloadSitesListView((List<Site>)sites);
		}

		protected override Dictionary<string, int> calculateDistances (Location location)
		{
			Dictionary<string, int> distances = base.calculateDistances (location);
			// Each time distances are recomputed they are pushed into the adapter, so the list can
			// show them next to each site.
			siteAdapter.Distances = distances;
			return distances;
		}

		protected override void customizeActionBar()
		{
			Activity.ActionBar.SetTitle(Resource.String.title_services);
			Activity.ActionBar.SetIcon(Resource.Drawable.ico_actionbar);
			Activity.ActionBar.SetDisplayUseLogoEnabled(true);
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(false);
			Activity.ActionBar.SetDisplayShowHomeEnabled(true);
		}
	}
}
