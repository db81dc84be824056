/*
 * Binds a list of workers to an Android list view, one row per worker showing the full name and
 * email. The adapter keeps the list it was given rather than a copy, so Count and the indexer
 * reflect later changes to that list.
 */
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Content;
using Android.OS;
using System.Collections.Generic;
using System;
using Torvotor.Core.DataAccess;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    public class WorkersApadter : BaseAdapter<Worker>
    {
        private Context context;

        public IList<Worker> Items { get; private set; }

        public WorkersApadter(Context context, IList<Worker> items)
        {
            this.context = context;
            this.Items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Worker item = this[position];
            View view = convertView;
            // Android passes a recycled row in convertView when one is available, so the layout is
            // inflated only when there is none to reuse. Either way, both text fields are
            // overwritten for the current worker.
            if (view == null) // no view to re-use, create new
            {
                LayoutInflater inflater = LayoutInflater.From(context);
                view = inflater.Inflate(Resource.Layout.WorkersListItem, null);
            }
            TextView recipientName = view.FindViewById<TextView>(Resource.Id.workerName);
            recipientName.Text = String.Format("{0} {1}", item.Name, item.SureName);
            recipientName = view.FindViewById<TextView>(Resource.Id.workerEmail);
            recipientName.Text = item.Email;
            
            return view;
        }

        public override long GetItemId(int position)
        {
            // The position serves as the id, so ids are not stable if the list is reordered or
            // items are removed.
            return position;
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public override Worker this[int position]
        {
            get { return Items[position]; }
        }
    }
}
