/*
 * Presents a list of items in a spinner through a caption function the caller supplies. The
 * adapter holds the caller's list itself, so later changes to that list appear once the spinner
 * refreshes. GetItem and GetView both render through the function, and positions double as ids.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Spinner of items shown by caption.
    /// </summary>
    public class CaptionAdapter<T> : BaseAdapter<T> where T : class
    {
        private readonly Context context;
        private readonly IList<T> items;
        private readonly Func<T, string> caption;

        public CaptionAdapter(Context context, IList<T> items, Func<T, string> caption)
        {
            this.context = context;
            this.items = items;
            this.caption = caption;
        }

        /// <summary>
        /// Null for a position outside the list, such as the -1 of an empty spinner.
        /// </summary>
        protected T GetItemAt(int position)
        {
            return position >= 0 && position < items.Count ? items[position] : null;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override T this[int position]
        {
            // Unlike GetItemAt, the indexer throws for a position outside the list.
            get { return items[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // GetItem must return a Java object, so the caption is handed over as a Java string
            // instead of the item.
            return new Java.Lang.String(caption(items[position]));
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled view is cast straight to TextView, which holds because every view this
            // adapter creates comes from SimpleSpinnerItem.
            var view = (TextView)(convertView ?? LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleSpinnerItem, parent, false));
            view.Text = caption(items[position]);
            return view;
        }
    }
}
