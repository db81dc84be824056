/*
 * Lists customer sites, each with its description, full address and an optional distance. Each row
 * has two buttons that open the map or the media screen for that site. SetSites and the Distances
 * setter replace the data and refresh the list. GetView binds each row. The buttons find their
 * site through a Holder in their Tag, and open() reads it back and passes the BizId on as an
 * extra.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Activities;
using Torvotor.App.Android.Activities.WorkOrders;
using Torvotor.App.Android.Helpers;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Customer sites with their address and distance; each row opens the site's map and media.
    /// </summary>
    public class SiteAdapter : BaseAdapter<Site>
    {
        private readonly Activity context;
        /// <summary>
        /// A private copy of the list. SetSites clears it and refills it, so later changes to the
        /// caller's list do not reach the adapter.
        /// </summary>
        private readonly List<Site> sites = new List<Site>();
        private Dictionary<string, int> distances = new Dictionary<string, int>();

        public SiteAdapter(Activity context)
        {
            this.context = context;
        }

        public void SetSites(List<Site> sites)
        {
            this.sites.Clear();
            this.sites.AddRange(sites);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Metres by site BizId; a site without one, or at 0, shows no distance.
        /// </summary>
        public Dictionary<string, int> Distances
        {
            set
            {
                // A null assignment becomes an empty map, so the TryGetValue in GetView never
                // meets a null dictionary.
                distances = value ?? new Dictionary<string, int>();
                NotifyDataSetChanged();
            }
        }

        public override int Count
        {
            get { return sites.Count; }
        }

        public override Site this[int position]
        {
            get { return sites[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var site = sites[position];
            var view = convertView;
            // Click handlers are attached only when a row is inflated. A recycled row keeps its
            // handlers, which is why they read the site from the button Tag rather than capturing
            // it.
            if (view == null)
            {
                view = LayoutInflater.From(context).Inflate(Resource.Layout.SiteListItem, null);
                view.FindViewById<ImageButton>(Resource.Id.siteMapButton).Click += (sender, e) => open(typeof(MapActivity), (View)sender);
                view.FindViewById<ImageButton>(Resource.Id.siteMultimediaButton).Click += (sender, e) => open(typeof(MultimediaActivity), (View)sender);
            }

            view.FindViewById<TextView>(Resource.Id.siteTextView).Text = site.Description;
            view.FindViewById<TextView>(Resource.Id.addressTextView).Text = site.GetCompleteAddress();
            // The Tags are rewritten on every bind, so a recycled button opens the site currently
            // shown, not the one it was first created for.
            view.FindViewById(Resource.Id.siteMapButton).Tag = new Holder<Site>(site);
            view.FindViewById(Resource.Id.siteMultimediaButton).Tag = new Holder<Site>(site);

            int meters;
            var distanceTextView = view.FindViewById<TextView>(Resource.Id.distanceTextView);
            // If the site is not in the map, meters stays 0 and the view is hidden, just like an
            // explicit 0.
            distanceTextView.Visibility = distances.TryGetValue(site.BizId, out meters) && meters != 0 ? ViewStates.Visible : ViewStates.Gone;
            // Below 1000 the value shows in metres (850 gives "850m"); otherwise in kilometres
            // with two decimals (2500 gives "2.50km").
            distanceTextView.Text = meters < 1000 ? string.Format("{0}m", meters) : string.Format("{0:0.00}km", meters * 0.001);

            return view;
        }

        private void open(Type activity, View button)
        {
            var intent = new Intent(context, activity);
            intent.PutExtra("SITE_BIZ_ID", ((Holder<Site>)button.Tag).Value.BizId);
            context.StartActivity(intent);
            AnimatorHelper.SlideIn(context);
        }
    }
}
