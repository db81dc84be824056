/*
 * Collects up to five photos for a work-order step. On creation it rebuilds the list from
 * DataToLoad keys made of ToTaskDataId, an index from 1 to 5 and "Path", skips files that no
 * longer exist, and shows them in a grid through ImageAdapter. The camera button picks a unique
 * JPEG path under the installation's or site's Pictures folder and launches the camera with that
 * path as output. The host activity must later call ReceivingPictureACK, which adds the same
 * filePath to the list, so that field links the two calls. Tapping a thumbnail opens a viewer, and
 * a long press removes the picture and deletes its file. ToTaskData saves the paths under the same
 * key scheme, and ToMultimediaData attaches each compressed image to the order context.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Activities.WorkOrders.Fragments;
using Torvotor.App.Android.Helpers;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Runtime.Order;
using Torvotor.Copernico;
using Java.IO;
using System;
using System.Collections.Generic;
using System.IO;
using Java.Lang;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    using Exception = System.Exception;
    using String = System.String;
    using File = Java.IO.File;
    using Uri = global::Android.Net.Uri;

    public class PictureFragment : BaseEndWorkOrderFragment
    {
        /// <summary>
        /// Key suffix shared by ToTaskData and loadExistingPictures so that saved paths can be
        /// found again.
        /// </summary>
        protected const string PATH_KEY = "Path";
        protected const int photoWidth = 400;
        protected const int photoHeight = 200;

        private ViewGroup view;
        private ImageButton takePictureImageButton;
        private Button continueButton;
        /// <summary>
        /// Path chosen by the latest takePicture and read by setPicture; a second camera request
        /// before the acknowledgement replaces it.
        /// </summary>
        private File filePath;
        private GridView pictureListLayout;
        private ImageAdapter takeOrderPicturesAdapter;

        #region Overrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = (ViewGroup)inflater.Inflate(Resource.Layout.end_picture, container, false);

            // Returns null, not an empty list, when no saved key exists, and that value goes
            // straight to ImageAdapter.
            var picturesDone = this.loadExistingPictures();

            this.pictureListLayout = view.FindViewById<GridView>(Resource.Id.takeOrder_pictureLayout);
            this.pictureListLayout.ItemClick += new System.EventHandler<AdapterView.ItemClickEventArgs>(previewImage);
            this.pictureListLayout.ItemLongClick += new System.EventHandler<AdapterView.ItemLongClickEventArgs>(resetPicture);

            this.takeOrderPicturesAdapter = new ImageAdapter(this.Activity, picturesDone, 100);
            this.pictureListLayout.Adapter = this.takeOrderPicturesAdapter;

            this.takePictureImageButton = view.FindViewById<ImageButton>(Resource.Id.takeOrder_pictureButton);
            this.takePictureImageButton.Click += new System.EventHandler(this.takePicture);

            this.continueButton = view.FindViewById<Button>(Resource.Id.next_button);
            // CanGoNext reads the adapter's count, so the adapter must be assigned before this
            // line.
            this.continueButton.Enabled = this.CanGoNext;
            this.continueButton.Click += new System.EventHandler(this.goNextStep);

            return view;
        }
        #endregion

        #region Public Members
        public Site Site { get; set; }
        public Installation Installation { get; set; }
        #endregion

        #region Public Methods
        public override void FragmentSelected()
        {
            ((EndWorkOrderActivity)this.Activity).Swipe(this.CanGoNext);
        }

        public override Dictionary<string, object> ToTaskData()
        {
            var data = new Dictionary<string, object>();
            int i = 1;
            foreach (File item in this.takeOrderPicturesAdapter.Items)
            {
                // With ToTaskDataId "P", the first picture is stored as "P1Path". Indices follow
                // the current list order, so after a deletion the remaining pictures are numbered
                // again from 1.
                data[String.Format("{0}{1}{2}", ToTaskDataId, i, PATH_KEY)] = item.Path;
                i++;
            }

            return data;
        }

        public override void ToMultimediaData(OrderContext context)
        {
            ApplicationLogging.LogInfo("To multimedia data for fragment {0}", ToTaskDataId);

            // An empty list adds no multimedia data.
            if (this.takeOrderPicturesAdapter.Items.Count != 0)
            {
                int i = 1;
                foreach (File item in this.takeOrderPicturesAdapter.Items)
                {
                    // Each picture has its own try, so a failure is logged and the loop goes on.
                    // The finally block keeps i aligned with the list position, so if picture 2
                    // fails, the third is still named "P3".
                    try
                    {
                        // The stream is disposed once AddMultimediaData returns. The multimedia
                        // name is ToTaskDataId plus the index, without the "Path" suffix.
                        using (var imgStream = ImageHelper.GetCompressedImageStream(item.Path))
                            context.AddMultimediaData("MultimediaData", String.Format("{0}{1}", ToTaskDataId, i), imgStream, "image/png", ConnectionType.MMS);
                    }
                    catch (Exception e)
                    {
                        ApplicationLogging.LogError("PictureFragment :: Error adding multimedia data", e);
                    }
                    finally
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Adds whatever path the last takePicture chose, then updates the camera button and the
        /// continue button.
        /// </summary>
        public void ReceivingPictureACK()
        {
            var picture = this.setPicture();
            if (picture)
            {
                this.disableTakePhotoButton();
                // After a successful add the count is at least one, so this enables the button.
                this.continueButton.Enabled = this.takeOrderPicturesAdapter.Count != 0;

                this.FragmentSelected();
            }
        }
        #endregion

        #region Auxiliar Methods
        private IList<File> loadExistingPictures()
        {
            IList<File> picturesDone = null;
            // The fixed limit of five matches the cap in disableTakePhotoButton.
            for (var i = 1; i <= 5; i++)
            {
                String pathKey = String.Format("{0}{1}{2}", ToTaskDataId, i, PATH_KEY);
                if (DataToLoad.ContainsKey(pathKey))
                {
                    // The list is created only when the first saved key is found.
                    if (picturesDone == null) picturesDone = new List<File>();

                    String path = (String)DataToLoad[pathKey];
                    File file = new File(path);
                    // A saved path whose file has been removed is dropped without notice.
                    if (file.Exists())
                        picturesDone.Add(file);
                }
            }

            return picturesDone;
        }

        private void takePicture(object sender, System.EventArgs e)
        {
            ApplicationLogging.LogInfo("PictureFragment :: Opening camera...");

            try
            {
                ApplicationLogging.LogInfo("PictureFragment :: Making directory for pictures...");
                // Installation is used when set; otherwise the Site folder is used.
                var filesystemPath = this.Installation != null ?
                                            Torvotor.App.Android.Helpers.ApplicationFileSystemHelper.GetEntitySubFolder<Installation>(this.Installation, "/Pictures") :
                                            Torvotor.App.Android.Helpers.ApplicationFileSystemHelper.GetEntitySubFolder<Site>(this.Site, "/Pictures");

                // A new Guid makes each file name unique, so earlier photos are never overwritten.
                filePath = new File(filesystemPath, StringHelper.SecureFormat("Image_{0}.jpg", Guid.NewGuid()));

                var intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(filePath));
                // The camera result goes to the activity with Constants.CameraRequestCode, not to
                // this fragment.
                this.Activity.StartActivityForResult(intent, Constants.CameraRequestCode);

                ApplicationLogging.LogInfo("PictureFragment :: Camera call");
            }
            catch (Exception exc)
            {
                // On failure the camera does not open, though filePath may already hold the new
                // path.
                ApplicationLogging.LogError("PictureFragment :: Error making directory in openCamera", exc);
            }
        }

        private void resetPicture(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // e.Position indexes Items directly, so the grid order must match the list order.
            var pictureToDelete = this.takeOrderPicturesAdapter.Items[e.Position];
            this.takeOrderPicturesAdapter.Items.Remove(pictureToDelete);
            this.takeOrderPicturesAdapter.NotifyDataSetChanged();
            // The file is deleted as well, so it cannot be reloaded from a saved path.
            pictureToDelete.Delete();
            // Turns the camera back on once the count drops below five.
            this.disableTakePhotoButton();
            this.continueButton.Enabled = this.CanGoNext;

            this.FragmentSelected();
        }

        private void disableTakePhotoButton()
        {
            // At five or more pictures the camera is disabled and shows its disabled icon.
            if (this.takeOrderPicturesAdapter.Count >= 5)
            {
                this.takePictureImageButton.Enabled = false;
                this.takePictureImageButton.SetImageResource(Torvotor.App.Android.Resource.Drawable.camera48_disabled);
            }
            else
            {
                this.takePictureImageButton.Enabled = true;
                this.takePictureImageButton.SetImageResource(Torvotor.App.Android.Resource.Drawable.camera48);
            }
        }

        private void previewImage(object sender, AdapterView.ItemClickEventArgs e)
        {
            var pictureToPreview = this.takeOrderPicturesAdapter.Items[e.Position];

            var intent = new Intent();

            intent.SetAction(Intent.ActionView);
            // The Java file URI is converted to an Android Uri through its string form.
            intent.SetDataAndType(Uri.Parse(pictureToPreview.ToURI().ToString()), "image/*");
            this.StartActivity(intent);
        }

        private bool setPicture()
        {
            var ret = false;
            try
            {
                ApplicationLogging.LogInfo("PictureFragment :: Setting picture...");

                // Asks the media scanner to index the new file.
                var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                var contentUri = Uri.FromFile(filePath);
                mediaScanIntent.SetData(contentUri);
                this.Activity.SendBroadcast(mediaScanIntent);

                // If the broadcast throws, the picture is not added and the method returns false.
                this.takeOrderPicturesAdapter.Items.Add(this.filePath);
                this.takeOrderPicturesAdapter.NotifyDataSetChanged();

                ApplicationLogging.LogInfo("PictureFragment :: Picture set");

                ret = true;
            }
            catch (Exception e)
            {
                ApplicationLogging.LogError("PictureFragment :: Error setting picture", e);
            }

            return ret;
        }

        private void goNextStep(object sender, System.EventArgs e)
        {
            this.OnCompleted(this);
        }
        #endregion

        #region Properties
        protected override bool CanGoNext
        {
            // An optional step can be passed with no pictures.
            get { return this.Optional || this.takeOrderPicturesAdapter.Count > 0; }
        }
        #endregion
    }
}
