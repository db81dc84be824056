using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Spinner of work order types, shown by caption.
    /// </summary>
    public class OperationTypeAdapter : BaseAdapter<WorkOrderType>
    {
        private readonly Context context;
        private readonly IList<WorkOrderType> items;

        public OperationTypeAdapter(Context context, IList<WorkOrderType> items)
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Null for a position outside the list, such as the -1 of an empty spinner.
        /// </summary>
        public WorkOrderType GetWorkOrderType(int position)
        {
            return position >= 0 && position < items.Count ? items[position] : null;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override WorkOrderType this[int position]
        {
            get { return items[position]; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new Java.Lang.String(items[position].Caption);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? LayoutInflater.From(context).Inflate(global::Android.Resource.Layout.SimpleSpinnerItem, parent, false));
            view.Text = items[position].Caption;
            return view;
        }
    }
}
