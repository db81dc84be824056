/*
 * Lists multimedia entities as document rows that show the file name, the creation date and either
 * a status icon or a progress bar. With no list, or an empty one, items stays null and the adapter
 * reports a single row that shows an error message. GetView, Count and the indexer all branch on
 * that null. MultimediaVideosAdapter inherits this list handling and Count through the protected
 * fields.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Adapters
{
    public class MultimediaDocumentsAdapter : BaseAdapter<MultimediaItemEntity>
    {
        protected readonly Context context;
        protected IList<MultimediaItemEntity> items;

        public MultimediaDocumentsAdapter(Context context, IList<MultimediaItemEntity> items)
        {
            this.context = context;

            // An empty list is stored as null as well, so it also produces the single error row
            // rather than an empty list.
            if (items != null && items.Any())
            {
                this.items = items;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MultimediaItemEntity entity = null;
            if (items != null)
            {
                entity = this[position];
            }

            View view = convertView;
            if (view == null)
            {
                var inflater = LayoutInflater.From(context);
                view = inflater.Inflate(Resource.Layout.MultimediaDocumentItem, null);
            }

            var txtFileName = view.FindViewById<TextView>(Resource.Id.MultimediaItem_txtFileName);
            // In the error row entity is null, so the name line carries the error text in the
            // regular font. Real rows use the bold font.
            txtFileName.Text = items != null ? entity.FileName : context.Resources.GetString(Resource.String.Error_CantGetMultimediaEntities);
            txtFileName.SetTextAppearance(context, items == null ? Resource.Style.dij_font_regular : Resource.Style.dij_font_bold);

            var imgMediaReady = view.FindViewById<ImageView>(Resource.Id.MultimediaItem_imgReady);
            var progressBar = view.FindViewById<ProgressBar>(Resource.Id.MultimediaItem_dlwnProgress);
            // Both indicators are hidden first because a recycled row may still show the previous
            // entity's state.
            imgMediaReady.Visibility = ViewStates.Gone;
            progressBar.Visibility = ViewStates.Gone;
            
            if (items != null)
            {
                var txtDate = view.FindViewById<TextView>(Resource.Id.MultimediaItem_txtDate);
                txtDate.Text = entity.CreationDate.ToString("MMM dd, yyyy");
                // Downloading shows only the spinner, Online shows the download icon, and any
                // other status shows the document icon.
                if (entity.EntityStatus != MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading)
                {
                    imgMediaReady.Visibility = ViewStates.Visible;
                    imgMediaReady.SetImageResource(entity.EntityStatus == MultimediaItemEntity.LocalMultimediaEntityStatus.Online ? Resource.Drawable.download_48 : Resource.Drawable.document_48);
                }
                else
                {
                    progressBar.Visibility = ViewStates.Visible;
                }
                
            }

            return view;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get 
            {
                if (items != null)
                {
                    return items.Count;
                }
                // One placeholder row holds the error message while items is null.
                return 1;
            }
        }

        public override MultimediaItemEntity this[int position]
        {
            get
            {
                if (items != null)
                {
                    return items[position];
                }
                return null;
            }
        }
    }
}
