/*
 * Shows video entities as rows, reusing the list handling of MultimediaDocumentsAdapter, including
 * its single error row for a null or empty list; only GetView is replaced. Each row shows the name
 * and date, plus a spinner while downloading, a download icon while online, or a thumbnail from
 * the local file when offline.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Media;
using Android.Provider;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Adapters
{
    public class MultimediaVideosAdapter : MultimediaDocumentsAdapter
    {
        public MultimediaVideosAdapter(Context context, IList<MultimediaItemEntity> items) : base(context, items)
        {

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
                view = inflater.Inflate(Resource.Layout.MultimediaVideoItem, null);
            }

            var txtFileName = view.FindViewById<TextView>(Resource.Id.MultimediaVideoItem_txtFileName);
            txtFileName.Text = items != null ? entity.FileName : context.Resources.GetString(Resource.String.Error_CantGetMultimediaEntities);
            txtFileName.SetTextAppearance(context, items == null ? Resource.Style.dij_font_regular : Resource.Style.dij_font_bold);

            var imgMediaReady = view.FindViewById<ImageView>(Resource.Id.MultimediaVideoItem_imgReady);
            // Both indicators are reset before the switch because recycled rows keep the
            // visibility from their previous entity.
            var progressBar = view.FindViewById<ProgressBar>(Resource.Id.MultimediaItem_dlwnProgress);

            imgMediaReady.Visibility = ViewStates.Gone;
            progressBar.Visibility = ViewStates.Gone;

            if (items != null)
            {
                var txtDate = view.FindViewById<TextView>(Resource.Id.MultimediaVideoItem_txtDate);
                txtDate.Text = entity.CreationDate.ToString("MMM dd, yyyy");

                // A status not listed in the switch leaves both indicators hidden.
                switch (entity.EntityStatus)
                {
                    case MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading:
                        progressBar.Visibility = ViewStates.Visible;
                        break;
                    case MultimediaItemEntity.LocalMultimediaEntityStatus.Online:
                        imgMediaReady.Visibility = ViewStates.Visible;
                        imgMediaReady.SetImageResource(Resource.Drawable.download_48);
                        break;
                    case MultimediaItemEntity.LocalMultimediaEntityStatus.Offline:
                        imgMediaReady.Visibility = ViewStates.Visible;
                        // The thumbnail is decoded from the video file each time the row is bound.
                        imgMediaReady.SetImageBitmap(ThumbnailUtils.CreateVideoThumbnail(entity.File.Path, ThumbnailKind.MiniKind));
                        break;
                }
            }

            return view;
        }
    }
}
