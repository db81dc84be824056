/*
 * Lists the installations of a site, showing each one's caption and description. Each row has a
 * button that opens the media screen for that installation. The installation reaches the click
 * handler through a Holder in the button Tag, which is rewritten on every bind.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Activities.WorkOrders;
using Torvotor.App.Android.Helpers;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// A site's installations; each row opens the installation's media.
    /// </summary>
    public class SiteInstallationsListAdapter : BaseAdapter<Installation>
    {
        private readonly Activity context;
        /// <summary>
        /// The caller's list is kept by reference, so Count and the indexer read it as it is at the
        /// time of the call.
        /// </summary>
        private readonly IList<Installation> items;

        public SiteInstallationsListAdapter(Activity context, IList<Installation> items)
        {
            this.context = context;
            this.items = items;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Installation this[int position]
        {
            get { return items[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var installation = items[position];
            var view = convertView;
            // openMultimedia is subscribed only on inflation. Recycled rows keep their single
            // subscription and rely on the Tag for the current item.
            if (view == null)
            {
                view = LayoutInflater.From(context).Inflate(Resource.Layout.InstallationListItem, null);
                view.FindViewById<ImageButton>(Resource.Id.installationMultimediaButton).Click += openMultimedia;
            }

            view.FindViewById<TextView>(Resource.Id.installationCaptionTextView).Text = installation.Caption;
            view.FindViewById<TextView>(Resource.Id.installationDescriptionTextView).Text = installation.Description;
            view.FindViewById(Resource.Id.installationMultimediaButton).Tag = new Holder<Installation>(installation);
            return view;
        }

        private void openMultimedia(object sender, System.EventArgs e)
        {
            var intent = new Intent(context, typeof(MultimediaActivity));
            // The handler reads the Holder set in GetView. The receiving activity looks up the
            // installation under the extra key INSTALLATION_BIZ_ID.
            intent.PutExtra("INSTALLATION_BIZ_ID", ((Holder<Installation>)((View)sender).Tag).Value.BizId);
            context.StartActivity(intent);
            AnimatorHelper.SlideIn(context);
        }
    }
}
