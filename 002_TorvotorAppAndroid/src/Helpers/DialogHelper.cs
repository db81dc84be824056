/*
 * Builds the app's AlertDialogs. The confirmation, block and start-operation dialogs route their
 * positive button to the caller's handler. The block dialog packs the two spinner choices into a
 * BlockUserRequest. The start-operation dialog ties its reason spinner to the selected work order
 * type by swapping in a new reason adapter on each selection.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Helpers
{
    /// <summary>
    /// The app's dialogs, created but not shown (except the list); the callers' handlers dismiss
    /// them.
    /// </summary>
    public static class DialogHelper
    {
        public static Dialog CreateConfirmationDialog(Context context, int titleId, int messageId, int okId, int cancelId, EventHandler onOk, EventHandler onCancel)
        {
            // The buttons wrap the caller's handlers, passing on the dialog's sender and click
            // args unchanged.
            return new AlertDialog.Builder(context)
                .SetTitle(titleId)
                .SetMessage(context.GetString(messageId))
                .SetPositiveButton(okId, (sender, e) => onOk(sender, e))
                .SetNegativeButton(cancelId, (sender, e) => onCancel(sender, e))
                .Create();
        }

        /// <summary>
        /// The worker picks the reason and the minutes of the block; OK hands them to onBlock.
        /// </summary>
        public static Dialog CreateBlockDialog(Activity context, Worker worker, EventHandler<BlockUserRequest> onBlock)
        {
            var view = context.LayoutInflater.Inflate(Resource.Layout.BlockDialog, null);
            var reason = view.FindViewById<Spinner>(Resource.Id.spinnerBlockReason);
            var minutes = view.FindViewById<Spinner>(Resource.Id.spinnerBlockMinutes);
            // Both spinners are filled from string-array resources. Every block_minutes entry must
            // be a whole number, since OK parses the selected one with int.Parse.
            reason.Adapter = ArrayAdapter.CreateFromResource(context, Resource.Array.block_reasons, global::Android.Resource.Layout.SimpleSpinnerItem);
            minutes.Adapter = ArrayAdapter.CreateFromResource(context, Resource.Array.block_minutes, global::Android.Resource.Layout.SimpleSpinnerItem);

            return new AlertDialog.Builder(context)
                .SetTitle(Resource.String.workerBlockDialogTitle)
                .SetMessage(string.Format(context.GetString(Resource.String.workerBlockDialogMessage), worker.Name, worker.SureName))
                .SetView(view)
                .SetPositiveButton(Resource.String.btnDialogOk, (sender, e) => onBlock(sender, new BlockUserRequest
                {
                    BlockedReason = reason.SelectedItem.ToString(),
                    BlockedTime = int.Parse(minutes.SelectedItem.ToString())
                }))
                .SetNegativeButton(Resource.String.btnDialogCancel, (sender, e) => { })
                .Create();
        }

        public static Dialog CreateChangeUserPictureDialog(Activity context, EventHandler onTakePicture, EventHandler onSelectFromCollection)
        {
            var view = context.LayoutInflater.Inflate(Resource.Layout.ChangeUserPictureDialog, null);
            // The caller's handlers are attached straight to the two buttons. The dialog has no
            // title or dialog buttons of its own.
            view.FindViewById<Button>(Resource.Id.btnTakePicture).Click += onTakePicture;
            view.FindViewById<Button>(Resource.Id.btnSelectFromCollection).Click += onSelectFromCollection;
            return new AlertDialog.Builder(context).SetView(view).Create();
        }

        /// <summary>
        /// Shows the items; the index of the one tapped reaches onSelect as Which.
        /// </summary>
        public static void ShowListDialog(Context context, string[] items, int titleId, EventHandler<DialogClickEventArgs> onSelect)
        {
            // Unlike the other helpers, this one builds the dialog and shows it at once.
            new AlertDialog.Builder(context).SetTitle(titleId).SetItems(items, onSelect).Show();
        }

        /// <summary>
        /// The work order types, and the execution reasons (task data) of the type picked; OK
        /// hands over to onStart, which reads both spinners (spinner_type,
        /// spinner_execution_reason).
        /// </summary>
        public static Dialog StartNonScheduledOperationDialog(Activity context, List<WorkOrderType> workOrderTypes, EventHandler onStart)
        {
            var view = context.LayoutInflater.Inflate(Resource.Layout.StartOperationDialog, null);
            var typeSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_type);
            var reasonSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_execution_reason);
            // A position past the end of the list, such as 0 when there are no types, yields an
            // empty reason list instead of an index error.
            Func<int, OperationTypeReasonAdapter> reasons = position => new OperationTypeReasonAdapter(context,
                position < workOrderTypes.Count ? workOrderTypes[position].TaskData : new List<WorkOrderTaskData>());

            typeSpinner.Adapter = new OperationTypeAdapter(context, workOrderTypes);
            // The first type's reasons are shown before any selection event arrives.
            reasonSpinner.Adapter = reasons(0);
            // Each selection replaces the whole reason adapter, so the reason spinner starts over
            // at its first entry for the new type.
            typeSpinner.ItemSelected += (sender, e) => reasonSpinner.Adapter = reasons(e.Position);

            return new AlertDialog.Builder(context)
                .SetTitle(Resource.String.startOperationDialogTitle)
                .SetView(view)
                .SetPositiveButton(Resource.String.Ok, (sender, e) => onStart(sender, e))
                .SetNegativeButton(Resource.String.Cancel, (sender, e) => { })
                .Create();
        }
    }
}
