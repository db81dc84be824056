/*
 * Backs an expandable list where each group is a day of scheduled work orders. Group views show
 * the date and order count. Child views show each order's time, place, address, type and any known
 * displacement. setWorkOrders swaps in new groups and orders and refreshes the list. Displacements
 * is a separate map that callers fill and that this adapter only reads. The block button on every
 * header raises OnOpenBlockDialog, so the owner can show the block dialog.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Model;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Adapters
{
    /// <summary>
    /// Scheduled orders under one header per day, each with its planned time and, once known, the
    /// displacement (the spare time before the worker must leave; negative when late). Every
    /// header holds the button to block the worker.
    /// </summary>
    public class WorkOrderGroupAdapter : BaseExpandableListAdapter
    {
        private readonly Context context;

        public event EventHandler OnOpenBlockDialog;

        public WorkOrderGroupAdapter(Context context)
        {
            this.context = context;
            WorkOrderGroups = new List<WorkOrderGroup>();
            WorkOrders = new List<WorkOrder>();
            Displacements = new Dictionary<string, TimeSpan>();
        }

        public List<WorkOrderGroup> WorkOrderGroups { get; private set; }

        public List<WorkOrder> WorkOrders { get; private set; }

        /// <summary>
        /// By order BizId; kept across reloads.
        /// </summary>
        public Dictionary<string, TimeSpan> Displacements { get; private set; }

        /// <summary>
        /// The lists are stored by reference, not copied. GroupCount and the child counts come from
        /// workOrderGroups, not from the flat workOrders list.
        /// </summary>
        public void setWorkOrders(List<WorkOrderGroup> workOrderGroups, List<WorkOrder> workOrders)
        {
            WorkOrderGroups = workOrderGroups;
            WorkOrders = workOrders;
            NotifyDataSetChanged();
        }

        public WorkOrderGroup GetOrderGroup(int groupPosition)
        {
            return WorkOrderGroups[groupPosition];
        }

        public override int GroupCount
        {
            get { return WorkOrderGroups.Count; }
        }

        /// <summary>
        /// Ids are plain positions, which change whenever the groups are reloaded, so they are
        /// declared unstable.
        /// </summary>
        public override bool HasStableIds
        {
            get { return false; }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return WorkOrderGroups[groupPosition].Orders.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = LayoutInflater.From(context).Inflate(Resource.Layout.WorkOrderGroupHeader, null);
                // The handler is attached once per inflated header. It sends the adapter as sender
                // and empty args, so the listener does not learn which day was tapped.
                view.FindViewById<ImageButton>(Resource.Id.blockWorkerButton).Click += (sender, e) =>
                {
                    if (OnOpenBlockDialog != null)
                        OnOpenBlockDialog(this, EventArgs.Empty);
                };
            }

            var group = WorkOrderGroups[groupPosition];
            // Shows the group's date as short day name, short month, day and year, with the number
            // of orders in parentheses.
            view.FindViewById<TextView>(Resource.Id.groupDateTextView).Text = string.Format("{0:ddd, MMM dd, yyyy} ({1})", group.Date, group.Orders.Count);
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(Resource.Layout.WorkOrderGroupItem, null);
            var order = WorkOrderGroups[groupPosition].Orders[childPosition];

            view.FindViewById<TextView>(Resource.Id.plannedTimeTextView).Text = order.PlannedTime.HasValue ? order.PlannedTime.Value.ToString("HH:mm") : string.Empty;
            // The site's description is preferred; an order with no target site shows its own
            // description.
            view.FindViewById<TextView>(Resource.Id.siteTextView).Text = order.TargetSite != null ? order.TargetSite.Description : order.Description;
            // A non-empty destination address wins. With no target site the destination address is
            // used even if empty. Only when both a site exists and the address is empty is the
            // site's complete address shown.
            view.FindViewById<TextView>(Resource.Id.addressTextView).Text = !string.IsNullOrEmpty(order.DestinationAddress) || order.TargetSite == null ? order.DestinationAddress : order.TargetSite.GetCompleteAddress();
            view.FindViewById<TextView>(Resource.Id.workorderTypeTextView).Text = order.WorkOrderType != null ? order.WorkOrderType.Caption : string.Empty;

            TimeSpan displacement;
            var displacementTextView = view.FindViewById<TextView>(Resource.Id.displacementTextView);
            displacementTextView.Visibility = Displacements.TryGetValue(order.BizId, out displacement) ? ViewStates.Visible : ViewStates.Gone;
            // The sign is written separately, because Duration() drops it. For example, minus 90
            // minutes becomes "-01:30" and 45 minutes becomes "+00:45". When no entry exists, the
            // text is set from a zero span but the view is hidden.
            displacementTextView.Text = (displacement < TimeSpan.Zero ? "-" : "+") + displacement.Duration().ToString(@"hh\:mm");
            return view;
        }
    }
}
