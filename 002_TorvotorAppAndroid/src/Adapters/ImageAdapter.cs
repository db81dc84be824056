/*
 * Feeds a list of files to an Android list or grid as square image cells, each showing a preview
 * bitmap from ImageHelper.GetPreview for the file at that position. Cells are recycled through
 * convertView, so every call resets all display properties instead of relying on a fresh view.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Torvotor.App.Android.Controls;
using Torvotor.App.Android.Helpers;

namespace Torvotor.App.Android.Adapters
{
    public class ImageAdapter : BaseAdapter<Java.IO.File>
    {
        private Context context;
        private int maxHeight;

        public IList<Java.IO.File> Items { get; private set; }

        /// <summary>
        /// A null list becomes an empty one, so Count is 0 rather than failing. A maxHeight of -1
        /// means no height was given.
        /// </summary>
        public ImageAdapter(Context context, IList<Java.IO.File> items = null, int maxHeight = -1)
        {
            this.context = context;
            this.maxHeight = maxHeight;
            Items = items ?? new List<Java.IO.File>();
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.IO.File this[int position]
        {
            get
            {
                if (Items != null)
                {
                    return Items[position];
                }
                return null;
            }
        }

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var encodedFile = this[position];

            // The cast assumes any recycled view came from this adapter, which only ever creates
            // SquareImageView cells.
            var imageView = (SquareImageView)convertView;
            if (imageView == null)
            {
                imageView = new SquareImageView(context);
            }

            // The -1 default resolves to 90 here, so new ImageAdapter(ctx) gives cells capped at a
            // height of 90.
            imageView.SetMaxHeight(maxHeight == -1 ? 90 : maxHeight);
            imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
            imageView.SetPadding(8, 8, 8, 8);
            imageView.SetImageBitmap(ImageHelper.GetPreview(encodedFile));

            return imageView;
        }
    }
}
