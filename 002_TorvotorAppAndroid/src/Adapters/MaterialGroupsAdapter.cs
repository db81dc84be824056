/*
 * Binds a list of material groups to rows that show each group's caption, a filled/total material
 * count and an edit button. Rows are recycled, so the edit click handler is attached only once,
 * when a row is first inflated. The position is stored in the button's tag on every bind instead.
 * The file also declares the edit callback type and a MultimediaType enum.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Model.Materials;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Receives the group whose edit button was clicked.
    /// </summary>
    public delegate void OnEditMaterialGroup(MaterialGroupData groupTaskData);

    /// <summary>
    /// Lists the material groups with how many of their materials have an amount; a row's edit
    /// button raises EditMaterialGroup with its group.
    /// </summary>
    public class MaterialGroupsAdapter : BaseAdapter<MaterialGroupData>
    {
        private readonly Context context;
        /// <summary>
        /// Holds the caller's list by reference, so the caller's changes appear on the next
        /// GetView.
        /// </summary>
        private readonly List<MaterialGroupData> items;

        public event OnEditMaterialGroup EditMaterialGroup;

        public MaterialGroupsAdapter(Context context, List<MaterialGroupData> items)
        {
            this.context = context;
            this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Inflated only when there is no recycled row, which keeps one click handler per
                // row view.
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.MaterialGroupItem, null);
                // The position is read from the tag at click time, so a recycled row raises the
                // group it shows now.
                convertView.FindViewById<ImageButton>(Resource.Id.materialGroupEditButton).Click += (sender, e) =>
                {
                    // With no subscriber, the click does nothing.
                    if (EditMaterialGroup != null)
                        EditMaterialGroup(items[(int)((View)sender).Tag]);
                };
            }
            var item = items[position];
            convertView.FindViewById<TextView>(Resource.Id.materialGroupCaption).Text = item.GroupAssetType.Caption;
            // For example, five materials of which three have a non-null Value show "3/5".
            convertView.FindViewById<TextView>(Resource.Id.materialGroupCount).Text =
                string.Format("{0}/{1}", item.MaterialData.Count(m => m.Value != null), item.MaterialData.Count);
            // This is set on every bind because a recycled row still carries its previous
            // position.
            convertView.FindViewById<ImageButton>(Resource.Id.materialGroupEditButton).Tag = position;
            return convertView;
        }

        public override long GetItemId(int position)
        {
            // The id is the position, so ids shift when items are inserted or removed.
            return position;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override MaterialGroupData this[int position]
        {
            get { return items[position]; }
        }
    }

    public enum MultimediaType
    {
        Document,
        Image,
        Video
    }

}
