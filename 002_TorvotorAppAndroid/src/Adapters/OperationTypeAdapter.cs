/*
 * Feeds a spinner with work order types. Each type shows as its Caption, through the selector
 * handed to the base. GetWorkOrderType maps a spinner position back to its type.
 */
using System.Collections.Generic;
using Android.Content;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Spinner of work order types, shown by caption.
    /// </summary>
    public class OperationTypeAdapter : CaptionAdapter<WorkOrderType>
    {
        public OperationTypeAdapter(Context context, IList<WorkOrderType> items)
            : base(context, items, item => item.Caption)
        {
        }

        public WorkOrderType GetWorkOrderType(int position)
        {
            return GetItemAt(position);
        }
    }
}
