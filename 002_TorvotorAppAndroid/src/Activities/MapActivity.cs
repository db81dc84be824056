/*
 * Shows one site on a Google map and offers a button that opens navigation to it. The site is
 * found through the "SITE_BIZ_ID" intent extra. OnCreate loads the site and sets up the action bar
 * and the map. OnResume then calls focusAddress on every resume, which stores the site's position
 * returned by MapHelper.FocusSite. The navigation button reads that stored position to build a
 * directions URL. The onCreateActivity flag separates the first resume after creation from later
 * returns, which play a slide-out animation.
 */
namespace Torvotor.App.Android.Activities
{
    using System;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.Gms.Maps;
    using global::Android.Gms.Maps.Model;
    using global::Android.Net;
    using global::Android.OS;
    using global::Android.Support.V4.View;
    using global::Android.Views;
    using global::Android.Widget;

    using Torvotor.App.Android.Adapters;
    using Torvotor.App.Android.Helpers;
    using Torvotor.Common.Logging;
    using Torvotor.Core.DataAccess.Model;
    using Torvotor.Core.Service.Impl;

    using Uri = global::Android.Net.Uri;

    /// <summary>
    /// Orientation and screen-size changes are handled by the activity instead of recreating it, so
    /// the map and the fields survive them.
    /// </summary>
    [Activity(Label = "MapActivity", Theme = "@style/Torvotor.App", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MapActivity : Activity
    {
        private GoogleMap myMap;
        private MapFragment mapFrag;
        private LatLng addressLocation;
        private Button navigationButton;
        /// <summary>
        /// True only between OnCreate and the first OnResume.
        /// </summary>
        private bool onCreateActivity;
        private Site site;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            RequestWindowFeature(WindowFeatures.ActionBar);
            // Intent.Extras must be present, and the lookup must return a site, because the next
            // line reads its BizId.
            string siteBizId = Intent.Extras.GetString("SITE_BIZ_ID");
            this.site = CustomerService.Instance.GetSiteByBizId(siteBizId);

            ApplicationLogging.LogDebug("MapActivity || Site BIZ_ID: " + this.site.BizId);
            this.SetContentView(Resource.Layout.Map);

            this.customizeActionBar();

            // Instantiate the map fragment and get access to the map itself
            this.mapFrag = this.FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map_fragment);

            // get map obj
            this.myMap = this.mapFrag.Map;

            // set info window adapter
            this.myMap?.SetInfoWindowAdapter(new CustomMarkerWindowAdapter(this));

            // get buttons
            this.navigationButton = FindViewById<Button>(Resource.Id.button_navigation);
            // Set last, so the first OnResume after creation skips the slide-out animation.
            this.navigationButton.Click += this.openGoogleMapsNavigation;

            this.onCreateActivity = true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action bar's Home item closes the map and returns true through the break.
                // Every other item goes to the base handler.
                case global::Android.Resource.Id.Home:
                    {
                        this.Finish();
                        break;
                    }
                default:
                    {
                        return base.OnOptionsItemSelected(item);
                    }
            }

            return true;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The first resume after creation only clears the flag. Later resumes, such as coming
            // back from the navigation app that openGoogleMapsNavigation opened with SlideIn, play
            // SlideOut.
            if (onCreateActivity)
            {
                this.onCreateActivity = false;
            }
            else
            {
                AnimatorHelper.SlideOut(this);
            }

            // Runs on every resume, so the map is refocused whenever the activity comes back.
            this.focusAddress();
        }

        /// <summary>
        /// Does nothing when the map could not be obtained.
        /// </summary>
        public void ClearMap()
        {
            if (this.myMap != null)
            {
                ApplicationLogging.LogInfo("MapActivity :: Cleaning map...");
                this.myMap.Clear();
                ApplicationLogging.LogInfo("MapActivity :: Map clean");
            }
        }

        private void customizeActionBar()
        {
            this.ActionBar.Title = site.Description;
            this.ActionBar.SetDisplayHomeAsUpEnabled(true);
            this.ActionBar.SetIcon(Resource.Drawable.nav_bar_company_site);
            this.ActionBar.SetDisplayUseLogoEnabled(true);
            // Turns the up arrow back off right after the call above turned it on; this call wins, so
            // Home shows only the site icon.
            this.ActionBar.SetDisplayHomeAsUpEnabled(false);
            this.ActionBar.SetDisplayShowHomeEnabled(true);
        }

        /// <summary>
        /// Because this is async void, OnResume does not wait for it. addressLocation stays null
        /// until FocusSite completes, and stays null if the map or the site is null.
        /// </summary>
        private async void focusAddress()
        {
            if (this.myMap != null)
            {
                ApplicationLogging.LogInfo("MapActivity :: Focusing address...");

                if (this.site != null)
                {
                    this.addressLocation = await MapHelper.FocusSite(this, this.myMap, this.site, true);
                }
            }
        }

        private void openGoogleMapsNavigation(object sender, EventArgs e)
        {
            // With no known position, the bare maps URL opens with no destination.
            string uri = "http://maps.google.com/maps?";

            // focus site
            if (this.addressLocation != null)
            {
                // InvariantCulture keeps the decimal separator a dot in every locale, so the comma
                // between latitude and longitude stays unambiguous. For example, a latitude of
                // 45.5 and a longitude of 9.2 give "...maps?geo:0,0&daddr=45.5,9.2".
                uri += "geo:0,0&daddr=" + this.addressLocation.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + this.addressLocation.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // ActionView on an http URI lets whichever installed app handles maps links open it.
            var intent = new Intent(Intent.ActionView, Uri.Parse(uri));
            this.StartActivity(intent);
            AnimatorHelper.SlideIn(this);
        }
    }
}
