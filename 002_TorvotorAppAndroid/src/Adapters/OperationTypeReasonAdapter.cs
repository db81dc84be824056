using System.Collections.Generic;
using Android.Content;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Spinner of the execution reasons a work order type offers, shown by caption.
    /// </summary>
    public class OperationTypeReasonAdapter : CaptionAdapter<WorkOrderTaskData>
    {
        public OperationTypeReasonAdapter(Context context, IList<WorkOrderTaskData> items)
            : base(context, items, item => item.Caption)
        {
        }

        public WorkOrderTaskData GetWorkOrderTaskData(int position)
        {
            return GetItemAt(position);
        }
    }
}
