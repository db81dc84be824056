/*
 * Holds extension methods that classify EntityMedia by substrings of its MIME type. Also holds an
 * adapter that reuses the documents adapter's items and context but renders each row as a square
 * thumbnail chosen by download status. A row shows a spinner while downloading, a cloud icon while
 * the item is only online, and a preview of the local file when it is offline.
 */
using System;
using System.Collections.Generic;

using Android.Graphics;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;

using Torvotor.Common;
using Torvotor.Core.Service;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Controls;

namespace Torvotor.App.Android.Adapters
{
	/// <summary>
	/// The matching is case-sensitive and uses substrings anywhere in MimeType, which must not be
	/// null.
	/// </summary>
	public static class EntityMediaExtentions
	{
		public static bool IsDocument(this EntityMedia entity)
		{
			// For example, "application/pdf" counts as a document through "pdf", and any type
			// containing "doc" also matches.
			return entity.MimeType.IndexOf("pdf") != -1 || entity.MimeType.IndexOf("doc") != -1;
		}

		public static bool IsImage(this EntityMedia entity)
		{
			return entity.MimeType.IndexOf("image/") != -1;
		}

		public static bool IsVideo(this EntityMedia entity)
		{
			return entity.MimeType.IndexOf("video/") != -1;
		}
	}

	public class MultimediaImageAdapter : MultimediaDocumentsAdapter
	{
		public MultimediaImageAdapter(Context context, IList<MultimediaItemEntity> items) : base(context, items)
		{

		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
            MultimediaItemEntity multimediaItem = null;
			if (items != null) {
				// Both items and context come from MultimediaDocumentsAdapter.
				multimediaItem = this [position];
			}

			View view = convertView;
			// Recycled views are reused as they are, so every attribute below is set again on each
			// bind.
			if (view == null) { // ("if it's not recycled, initialize some attributes"
				LayoutInflater inflater = LayoutInflater.From (this.context);
				view = inflater.Inflate (Resource.Layout.MultimediaImageRowLayout, null);
			}

            // Get our image controls
            SquareImageView imageControl = view.FindViewById<SquareImageView>(Resource.Id.MultymediaImageRowImage);
            ProgressBar progressBar = view.FindViewById<ProgressBar>(Resource.Id.MultymediaImageRowImageProgressBar);

            // Both controls are hidden first so that a recycled row does not keep its previous
            // state. The switch then shows exactly one of them, and a status outside the three
            // cases leaves the row blank.
            imageControl.Visibility= ViewStates.Gone;
            progressBar.Visibility= ViewStates.Gone;

            // The values are in raw pixels, because ImageView takes pixel values here rather than
            // density-independent units.
            imageControl.SetMaxHeight(90);
            imageControl.SetScaleType(ImageView.ScaleType.CenterCrop);
            imageControl.SetPadding(8, 8, 8, 8);

            switch (multimediaItem.EntityStatus)
            {
                case MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading:
                    progressBar.Visibility = ViewStates.Visible;
                    break;
                case MultimediaItemEntity.LocalMultimediaEntityStatus.Online:
                    imageControl.Visibility = ViewStates.Visible;
                    imageControl.SetImageResource(Resource.Drawable.cloudIcon);
                    break;
                case MultimediaItemEntity.LocalMultimediaEntityStatus.Offline:
                    imageControl.Visibility= ViewStates.Visible;
                    // The preview is built synchronously during GetView. When no bitmap comes
                    // back, a generic image icon is shown instead.
                    Bitmap bitmap = ImageHelper.GetPreview(multimediaItem.File);

                    if (bitmap != null)
                    {
                        imageControl.SetImageBitmap(bitmap);
                    }
                    else
                    {
                        imageControl.SetImageResource(Resource.Drawable.image_icon);
                    }
                    break;
            }
			

			return view;
		}

	}
}
