/*
 * Shows the media attached to a work order, a site together with its customer, or an installation,
 * in three tabs: documents, images and videos. OnCreate reads business IDs from the intent extras
 * and loads each parent entity through its service. It then wires the tab buttons so that each
 * sets viewType and calls updateView. updateView runs on every resume and tab click. It rebuilds
 * workOrderMultimedia from the service records of every loaded parent, plus any files in that
 * parent's local folders that are not already listed. It then refreshes the counts and binds the
 * list for the selected tab.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Content.PM;

using Java.IO;

using Torvotor.Common;
using Torvotor.Common.Logging;
using Torvotor.Core.Service;
using Torvotor.Core.Service.Impl;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.DataAccess;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Controls;

namespace Torvotor.App.Android.Activities.WorkOrders
{
    /// <summary>
    /// Because orientation and screen-size changes are declared here, Android does not recreate the
    /// activity for them, so OnCreate and its service lookups do not rerun.
    /// </summary>
    [Activity(Label = "WorkOrderMultimediaActivity", Theme = "@style/Torvotor.App", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MultimediaActivity : Activity
    {
        /// <summary>
        /// The selected tab. updateView reads it to choose the list, and the item click handler
        /// reads it to ignore taps while it is Image.
        /// </summary>
        private MultimediaType viewType;
        private LinearLayout documentsButton = null;
        private LinearLayout imagesButton = null;
        private LinearLayout videosButton = null;
        private ImageView multimediaTypeIcon;
        private ListView multimediaListView;

        /// <summary>
        /// Null until the first updateView, then replaced by a new list on each call. The counts
        /// and the three per-type lists are all derived from it.
        /// </summary>
        private List<MultimediaItemEntity> workOrderMultimedia;

        /// <summary>
        /// Each per-type list is filtered anew from workOrderMultimedia whenever its tab is shown.
        /// </summary>
        private IList<MultimediaItemEntity> videos;
        private IList<MultimediaItemEntity> images;
        private IList<MultimediaItemEntity> documents;

        /// <summary>
        /// Any combination of these may be set. Each one is loaded only when its business ID extra
        /// is non-empty, and is otherwise left null.
        /// </summary>
        private WorkOrder workOrder;
        private Site site;
        private Installation installation;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Android accepts window features only before content is added, so this call must come
            // before SetContentView.
            RequestWindowFeature(WindowFeatures.ActionBar);

            // Must run before customizeActionBar and updateView, because both read the three
            // parent fields.
            retriveParentEntity();

            SetContentView(Resource.Layout.WorkOrderMultimediaActivity_Layout);

            documentsButton = FindViewById<LinearLayout>(Resource.Id.DocumentLinearLayout);
            documentsButton.Click += (sender, e) =>
            {
                viewType = MultimediaType.Document;
                updateView();
            };
            imagesButton = FindViewById<LinearLayout>(Resource.Id.ImagesLinearLayout);
            imagesButton.Click += (sender, e) =>
            {
                viewType = MultimediaType.Image;
                updateView();
            };

            videosButton = FindViewById<LinearLayout>(Resource.Id.VideosLinearLayout);
            videosButton.Click += (sender, e) =>
            {
                viewType = MultimediaType.Video;
                updateView();
            };

            multimediaTypeIcon = FindViewById<ImageView>(Resource.Id.MultimediaTypeIcon);
            multimediaListView = FindViewById<ListView>(Resource.Id.MultimediaListView);
            multimediaListView.ItemClick += multymediaListItemClick;

            customizeActionBar ();

            // workOrderMultimedia is still null at this point, so each label shows 0 until
            // OnResume runs updateView.
            updateCounts();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The list is rebuilt from the services and the folder listings each time, so files
            // that appeared in local folders while another screen was in front show up on return.
            updateView();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Pressing the action bar home item closes the activity and returns to the previous
            // one in the back stack.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Each of the three extras is looked up on its own. A missing or empty ID leaves its field
        /// null, and the loaded entity's BizId is logged.
        /// </summary>
        private void retriveParentEntity()
        {
            string installationBizId = Intent.Extras.GetString("INSTALLATION_BIZ_ID");
            if(!String.IsNullOrEmpty(installationBizId)){
                installation = InstallationService.Instance.GetInstallationByBizId(installationBizId);
                ApplicationLogging.LogDebug("WorkOrderMultimediaActivity || Installation BIZ_ID: " + installation.BizId);
            }

            string siteBizId = Intent.Extras.GetString("SITE_BIZ_ID");
            if(!String.IsNullOrEmpty(siteBizId)){
                site = CustomerService.Instance.GetSiteByBizId(siteBizId);
                ApplicationLogging.LogDebug("WorkOrderMultimediaActivity || Site BIZ_ID: " + site.BizId);
            }

            string workOrderBizId = Intent.Extras.GetString("WORK_ORDER_BIZ_ID");
            if(!String.IsNullOrEmpty(workOrderBizId)){
                workOrder = WorkOrderService.Instance.GetWorkOrderByBizId(workOrderBizId);
                ApplicationLogging.LogDebug("WorkOrderMultimediaActivity || WorkOrder BIZ_ID: " + workOrder.BizId);
            }
        }

        /// <summary>
        /// The counts cover the merged list, so local-only files are included alongside server
        /// records.
        /// </summary>
        private void updateCounts(){
            TextView countLabel = FindViewById<TextView>(Resource.Id.CountOfDocumentsLabel);
            countLabel.Text = this.CountOfFilesInFolder(MultimediaType.Document).ToString();

            countLabel = FindViewById<TextView>(Resource.Id.CountOfImagesLabel);
            countLabel.Text = this.CountOfFilesInFolder(MultimediaType.Image).ToString();

            countLabel = FindViewById<TextView>(Resource.Id.CountOfVideosLabel);
            countLabel.Text = this.CountOfFilesInFolder(MultimediaType.Video).ToString();
        }

        private void updateView(){


            // A new list on every call keeps a previous run's items from being duplicated.
            workOrderMultimedia = new List<MultimediaItemEntity>();

            if(workOrder != null){
                workOrderMultimedia.AddRange(MultimediaService.Instance.GetEntityMediaById(EntityType.WorkOrder, workOrder.UniqueId)
                    .Select(e => new MultimediaItemEntity(e, workOrder)).ToList());

                // The server records are added before the local files. mixLocalMultimedia then
                // skips any file whose path matches an item that already reports an existing file,
                // so a downloaded record and its file appear only once.
                mixLocalMultimedia(workOrder, MultimediaType.Image, ref workOrderMultimedia);
                mixLocalMultimedia(workOrder, MultimediaType.Document, ref workOrderMultimedia);
                mixLocalMultimedia(workOrder, MultimediaType.Video, ref workOrderMultimedia);
            }

            if(site != null){
                workOrderMultimedia.AddRange(MultimediaService.Instance.GetEntityMediaById(EntityType.Site, site.UniqueId)
                .Select(e => new MultimediaItemEntity(e, site)).ToList());

                mixLocalMultimedia(site, MultimediaType.Image, ref workOrderMultimedia);
                mixLocalMultimedia(site, MultimediaType.Document, ref workOrderMultimedia);
                mixLocalMultimedia(site, MultimediaType.Video, ref workOrderMultimedia);


                // Customer media is queried by site.CustomerId but attached to site.Customer, and
                // that customer's own local folders are merged next.
                workOrderMultimedia.AddRange(MultimediaService.Instance.GetEntityMediaById(EntityType.Customer, site.CustomerId)
                    .Select(e => new MultimediaItemEntity(e, site.Customer)).ToList());

                mixLocalMultimedia(site.Customer, MultimediaType.Image, ref workOrderMultimedia);
                mixLocalMultimedia(site.Customer, MultimediaType.Document, ref workOrderMultimedia);
                mixLocalMultimedia(site.Customer, MultimediaType.Video, ref workOrderMultimedia);
            }

            if(installation != null){
                workOrderMultimedia.AddRange(MultimediaService.Instance.GetEntityMediaById(EntityType.Installation, installation.UniqueId)
                    .Select(e => new MultimediaItemEntity(e, installation)).ToList());

                mixLocalMultimedia(installation, MultimediaType.Image, ref workOrderMultimedia);
                mixLocalMultimedia(installation, MultimediaType.Document, ref workOrderMultimedia);
                mixLocalMultimedia(installation, MultimediaType.Video, ref workOrderMultimedia);
            }

            updateCounts();

            // All three tabs are reset to the enabled colour, and only the active one is
            // highlighted afterwards.
            documentsButton.SetBackgroundColor(Resources.GetColor(Resource.Color.EnabledMultimediaTabsColor));
            imagesButton.SetBackgroundColor(Resources.GetColor(Resource.Color.EnabledMultimediaTabsColor));
            videosButton.SetBackgroundColor(Resources.GetColor(Resource.Color.EnabledMultimediaTabsColor));

            // The defaults assume the Documents tab, so the Document case only needs to fill the
            // list. A viewType outside the three cases keeps these defaults and leaves the adapter
            // unchanged.
            var activeButton = documentsButton;
            multimediaTypeIcon.SetImageResource(Resource.Drawable.TabMultimediaDocumentIcon);


            switch (viewType)
            {
                case MultimediaType.Document:
                    updateListOfDocuments();
                    break;
                case MultimediaType.Image:
                    activeButton = imagesButton;

                    multimediaTypeIcon.SetImageResource(Resource.Drawable.TabMultimediaImageIcon);
                    updateListOfImages();
                    break;
                case MultimediaType.Video: 
                    activeButton = videosButton;

                    multimediaTypeIcon.SetImageResource(Resource.Drawable.TabMultimediaVideoIcon);
                    updateListOfVideos();
                    break;
            }

            activeButton.SetBackgroundColor(Resources.GetColor(Resource.Color.SelectedMultimediaTabColor));
        }

        /// <summary>
        /// Adds a local-only item for each file in the parent's folder for mediaType. The item has
        /// a null Entity and its EntityType set to mediaType. Example: the Pictures folder holds
        /// files a and b, and the list already has an item whose existing File has a's path. Only b
        /// is added, as an Image item.
        /// </summary>
        protected void mixLocalMultimedia<T> (T parentEntity, MultimediaType mediaType, ref List<MultimediaItemEntity> multimedia) {
            Java.IO.File mediaFolder = getEntitySubFolder<T>(parentEntity, mediaType);

            foreach(Java.IO.File file in mediaFolder.ListFiles ()){
                if (multimedia.FirstOrDefault (m => m.IsFileExists && m.File.Path == file.Path) == null) {
                    multimedia.Add (new MultimediaItemEntity (null, parentEntity) { File = file, EntityType = mediaType });
                }
            }
        }

        /// <summary>
        /// An async void event handler, so the list stays responsive while a download is awaited.
        /// </summary>
        private async void multymediaListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Taps on the Images tab do nothing.
            if(viewType == MultimediaType.Image)
                return;
            
            var adapter = this.multimediaListView.Adapter as BaseAdapter<MultimediaItemEntity>;
            MultimediaItemEntity entity = adapter[e.Position];

            // Taps on items that are already downloading are ignored, so a second tap cannot start
            // another download.
            if(entity == null 
                || entity.EntityStatus == MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading)
                return;

            // The item is marked Downloading and the list is refreshed so its row changes state.
            // After the await, the list is refreshed again to redraw with whatever status
            // DownloadMedia leaves.
            if (entity.EntityStatus == MultimediaItemEntity.LocalMultimediaEntityStatus.Online) {
                entity.EntityStatus = MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading;
                adapter.NotifyDataSetChanged();

                await entity.DownloadMedia ();
                adapter.NotifyDataSetChanged();
            } else {
                // Local-only items are built with a null Entity in mixLocalMultimedia: they open
                // without a type, and the viewer decides.
                ApplicationFileSystemHelper.OpenFile (this, entity.File, entity.Entity != null ? entity.Entity.MimeType : null);
            }
        }

        private void updateListOfDocuments()
        {
            // Filled from the items that updateView has just merged, as the counts are.
            documents = workOrderMultimedia.Where(m => m.EntityType == MultimediaType.Document).ToList();

            var documentsAdapter = new MultimediaDocumentsAdapter(this, documents);
            multimediaListView.Adapter = documentsAdapter;
            documentsAdapter.NotifyDataSetChanged();
        }

        private void updateListOfImages()
        {
            images = workOrderMultimedia.Where(m => m.EntityType == MultimediaType.Image).ToList();

            var imagesAdapter = new MultimediaImagesAdapter(this, images);
            multimediaListView.Adapter = imagesAdapter;
            imagesAdapter.NotifyDataSetChanged();
        }

        private void updateListOfVideos()
        {
            videos = workOrderMultimedia.Where(m => m.EntityType == MultimediaType.Video).ToList();
            
            var videosAdapter = new MultimediaVideosAdapter(this, videos);
            multimediaListView.Adapter = videosAdapter;
            videosAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns 0 before the first updateView. A type outside the three cases also yields 0.
        /// </summary>
        private int CountOfFilesInFolder(MultimediaType multimediaType)
        {
            if (workOrderMultimedia != null) {
                int count = 0;

                switch (multimediaType) {
                case MultimediaType.Document:
                    count = workOrderMultimedia.Count (m => m.EntityType == MultimediaType.Document);
                    break;
                case MultimediaType.Image:
                    count = workOrderMultimedia.Count (m => m.EntityType == MultimediaType.Image);
                    break;
                case MultimediaType.Video:
                    count = workOrderMultimedia.Count (m => m.EntityType == MultimediaType.Video);
                    break;
                }

                return count;
            }
            else
                return 0;
        }


        /// <summary>
        /// Maps each media type to a subfolder name under the entity's folder. Every type other
        /// than Document and Image resolves to Videos.
        /// </summary>
        private Java.IO.File getEntitySubFolder<T> (T entity, MultimediaType mediaType) {
            switch (mediaType) {
            case MultimediaType.Document:
                return ApplicationFileSystemHelper.GetEntitySubFolder<T> (entity, "/Documents");
            case MultimediaType.Image:
                return ApplicationFileSystemHelper.GetEntitySubFolder<T> (entity, "/Pictures");
            default:
                return ApplicationFileSystemHelper.GetEntitySubFolder<T> (entity, "/Videos");
            }
        }

        /// <summary>
        /// Prefers the installation, then the site, then the work order, which may be null if none
        /// was loaded.
        /// </summary>
        private Java.IO.File getMediaFolder(MultimediaType mediaType){
            if (installation != null) {
                return getEntitySubFolder(installation, mediaType);
            } else if (site != null) {
                return getEntitySubFolder(site, mediaType);
            } 

            return getEntitySubFolder(workOrder, mediaType);
        }

        /// <summary>
        /// The title prefers the installation's description, then the work order's business ID, and
        /// otherwise the site's description.
        /// </summary>
        private void customizeActionBar()
        {
            if(installation != null)
			{
				ActionBar.Title = installation.Description;
			}
			else if(workOrder != null)
			{
				ActionBar.Title = workOrder.BizId;
			}
			else
			{
				ActionBar.Title = site.Description;
			}

			ActionBar.SetDisplayHomeAsUpEnabled(true);
			ActionBar.SetIcon(ResourceConstant.Drawables.TaskWithoutBackground);
			ActionBar.SetDisplayUseLogoEnabled(true);
			
			// Turn off the left hand back arrow here.  
			// For this activity we want them to hit their phone's back button as an "exit"
			ActionBar.SetDisplayHomeAsUpEnabled(false);
			// The home area keeps showing the drawable set above, while the later false call keeps
			// the up arrow hidden.
			ActionBar.SetDisplayShowHomeEnabled(true);
        }
    }
}
