/*
 * Groups image entities by creation day and shows each day as a row with a date header and a
 * nested grid of images three columns wide. The constructor sorts and groups the entities once.
 * GetView sets each row's grid to the height of all its image rows and gives it a fresh inner
 * adapter for that day's files. A click on a grid cell either starts a download, refreshing the
 * grid before and after, or opens the local image in an external viewer. As in the documents
 * adapter, a null or empty entity list yields a single row with an error text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Adapters
{
    public class MultimediaImagesAdapter : BaseAdapter<MultimediaImagesGroupItem>
    {
        private readonly int COLUMN_COUNT = 3;
        private int rowHeight;
        private Context context;
        private List<MultimediaImagesGroupItem> items;

        public MultimediaImagesAdapter(Context context, IList<MultimediaItemEntity> items)
        {
            this.context = context;
            if (items != null && items.Count > 0)
            {
                this.items = prepareListItems(items);
            }

            var scale = context.Resources.DisplayMetrics.Density;
            // Converts 90 density-independent pixels to physical pixels, rounded to nearest. At
            // density 2.0 this gives (int)(180.5) = 180.
            this.rowHeight = (int)(90 * scale + 0.5f);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MultimediaImagesGroupItem entity = null;
            if (items != null)
            {
                entity = this[position];
            }

            View view = convertView;
            if (view == null)
            {
                var inflater = LayoutInflater.From(context);
                view = inflater.Inflate(Resource.Layout.MultimediaImagesRow, null);
            }

            var txtDate = view.FindViewById<TextView>(Resource.Id.MultimediaImagesRow_txtDate);
            txtDate.Text = items != null ? entity.Date : context.Resources.GetString(Resource.String.Error_CantGetMultimediaEntities);

            if (items != null)
            {
                var gridView = view.FindViewById<GridView>(Resource.Id.MultimediaImagesRow_gridImages);
                var layoutParams = gridView.LayoutParameters;
                // Height is full rows times row height, plus one more row for any remainder. For
                // example, 7 files in 3 columns gives 7/3 = 2 full rows plus 1 partial, so 3 rows,
                // or 540 pixels at a row height of 180.
                layoutParams.Height = ((entity.Files.Count / COLUMN_COUNT) * this.rowHeight) + ((entity.Files.Count % COLUMN_COUNT) > 0 ? this.rowHeight : 0);
                gridView.LayoutParameters = layoutParams;
                // A new inner adapter is built on each call, so a recycled row always shows the
                // current group's files.
                gridView.Adapter = new MultimediaImageAdapter(this.context, entity.Files);

                // The handler is attached only when the row is first inflated. Attaching it again
                // on recycled rows would stack handlers and run one click several times.
                if (convertView == null)
                {
                    gridView.ItemClick += this.imageItemClick;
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

                return 1;
            }
        }

        public override MultimediaImagesGroupItem this[int position]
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

        /// <summary>
        /// The entity is looked up through the clicked grid's own adapter because the click
        /// position counts cells within that grid, not rows of this outer list.
        /// </summary>
        private async void imageItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            MultimediaImageAdapter adapter = (MultimediaImageAdapter)((GridView)sender).Adapter;
            var entity = adapter[e.Position];

            if (entity != null)
            {
                // Clicks on an entity that is already downloading do nothing.
                if (entity.EntityStatus != MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading)
                {
                    if (entity.EntityStatus == MultimediaItemEntity.LocalMultimediaEntityStatus.Online)
                    {
                        // Downloadind document
                        entity.EntityStatus = MultimediaItemEntity.LocalMultimediaEntityStatus.Downloading;
                        // The first refresh shows the Downloading state while DownloadMedia runs.
                        // The second shows whatever status the entity has after the await
                        // finishes.
                        adapter.NotifyDataSetChanged();
                        await entity.DownloadMedia();
                        adapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        // Open file

                        var intent = new Intent();
                        intent.SetAction(Intent.ActionView);
                        // Any status other than Online or Downloading is treated as a local file
                        // and passed by URI to an app that views images.
                        intent.SetDataAndType(Uri.Parse(entity.File.ToURI().ToString()), "image/*");
                        this.context.StartActivity(intent);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the entities newest first and appends each one to the group whose date text
        /// matches, creating the group the first time that text appears. Groups and the files
        /// within them therefore both stay newest first. Grouping uses the formatted day text, so
        /// two entities on the same day at different times share a group.
        /// </summary>
        private List<MultimediaImagesGroupItem> prepareListItems(IList<MultimediaItemEntity> files)
        {
            var result = new List<MultimediaImagesGroupItem>();
            foreach (var item in files.OrderByDescending(f => f.CreationDate))
            {
                var date = item.CreationDate.ToString("MMM dd, yyyy");
                var resultItem = result.FirstOrDefault(i => i.Date == date);
                if (resultItem == null)
                {
                    resultItem = new MultimediaImagesGroupItem() { Date = date };
                    result.Add(resultItem);
                }

                resultItem.Files.Add(item);
            }

            return result;
        }
    }

    public class MultimediaImagesGroupItem
    {
        public MultimediaImagesGroupItem()
        {
            this.Files = new List<MultimediaItemEntity>();
        }

        public List<MultimediaItemEntity> Files { get; private set; }

        public string Date { get; set; }
    }
}
