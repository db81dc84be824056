/*
 * Lists the installations of one site, found by the site key passed in the starting intent, and
 * lets the worker start an unscheduled work operation on one of them. A row tap stores the chosen
 * installation in selectedInstallation and opens a dialog of work order types. Confirming that
 * dialog reads the chosen type and reason from its spinners and opens EndWorkOrderActivity with
 * the installation key, the type key and the reason. An action bar button switches between block
 * and unblock dialogs for the current user. Each change calls InvalidateOptionsMenu, so
 * OnCreateOptionsMenu runs again and rebinds the button to the opposite action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Helpers;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;
using AlertDialog = Android.App.AlertDialog;

namespace Torvotor.App.Android.Activities.WorkOrders {
    [Activity(Theme = "@style/Torvotor.App", MainLauncher = false, Label="SiteInstallationsActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode=global::Android.Content.PM.LaunchMode.Multiple)]
    public class SiteInstallationsActivity : Activity {

        /// <summary>
        /// Installations of the site sorted by caption, descending. The adapter is built over this
        /// same list, so a clicked row position indexes into this order.
        /// </summary>
        private IList<Installation> items;
        private SiteInstallationsListAdapter installationsAdapter;
        private ListView siteInstallationsListView;
        private string bizId;

        /// <summary>
        /// Shared by the block and the unblock flow. Whichever dialog was opened last is the one
        /// dismissed by blockUser, unblockUser or the cancel action.
        /// </summary>
        private Dialog blockDialog;
        private Dialog startOperationDialog;

        /// <summary>
        /// Set on each row tap and read later by doStartOperation, so the dialog acts on the most
        /// recently tapped installation.
        /// </summary>
        private Installation selectedInstallation;

        protected override void OnCreate(Bundle bundle) {

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SiteInstallations);

            customizeActionBar();

            // Must be read before fillSiteInstallationsListView, which looks up the site by this
            // key.
            bizId = Intent.GetStringExtra("SITE_BIZ_ID");
            fillSiteInstallationsListView();
        }

        public override bool OnCreateOptionsMenu(IMenu menu) {

            menu.Clear();

            MenuInflater.Inflate(Resource.Menu.SiteInstallationsActivityHeader, menu);

            // The block button sits inside the action view of a menu item, so it is found through
            // that view rather than through the activity layout.
            View actionView = menu.FindItem(Resource.Id.miWorkerActionCommand).ActionView;
            ImageButton blockWorkerImageButton = actionView.FindViewById<ImageButton>(Resource.Id.imageWorker);

            // zmena tlacitka bloknutia/odblokovania
            if (WorkerHelper.IsBlocked(TorvotorApp.AppContext.User)) {
                blockWorkerImageButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeaderUnblockUserButtonRound));
                // Drops the block action, so a button that was bound while the user was unblocked
                // no longer opens the block dialog.
                blockWorkerImageButton.Click -= openBlockDialog;
                blockWorkerImageButton.Click += openUnblockDialog;
            }
            else {
                blockWorkerImageButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeaderBlockUserButtonRound));
                blockWorkerImageButton.Click -= openUnblockDialog;
                blockWorkerImageButton.Click += openBlockDialog;
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
                // The home button acts like back: the activity finishes and plays the slide-out
                // animation.
                case global::Android.Resource.Id.Home:
                    Finish();
                    AnimatorHelper.SlideOut(this);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed() {
            base.OnBackPressed();

            AnimatorHelper.SlideOut(this);
        }

        private void fillSiteInstallationsListView() {

            Site site = CustomerService.Instance.GetSiteByBizId(bizId);

            // vyplnenie zoznamu instalacii
            items = site.Installations.OrderByDescending(
                installation => installation.Caption).ToList();

            siteInstallationsListView = FindViewById<ListView>(Resource.Id.lvSiteInstallations);
            siteInstallationsListView.ItemClick += installationSelected;

            installationsAdapter = new SiteInstallationsListAdapter(this, items);
            siteInstallationsListView.Adapter = installationsAdapter;
        }

        private void installationSelected(object sender, AdapterView.ItemClickEventArgs e) {
            // The position indexes the adapter built over items, so it maps straight to the tapped
            // installation.
            selectedInstallation = installationsAdapter[e.Position];

            // zobrazenie ciselnika typov prac
            var workOrderTypes = WorkOrderService.Instance.GetWorkOrderTypes().ToList();
            // doStartOperation is the confirm callback. The dialog is kept in a field because that
            // callback reads the spinners from it.
            startOperationDialog = DialogHelper.StartNonScheduledOperationDialog(this, workOrderTypes, doStartOperation);
            startOperationDialog.Show();
        }

        private void doStartOperation(object sender, EventArgs e) {
            Spinner spinnerWorkOrderType = startOperationDialog.FindViewById<Spinner>(Resource.Id.spinner_type);
            Spinner spinnerWorkOrderTypeReason = startOperationDialog.FindViewById<Spinner>(Resource.Id.spinner_execution_reason);

            // Both spinner adapters turn the selected position back into model objects. The reason
            // adapter may return null, which becomes an empty reason string below.
            var workOrderType = ((OperationTypeAdapter) spinnerWorkOrderType.Adapter).GetWorkOrderType(
                spinnerWorkOrderType.SelectedItemPosition);

            WorkOrderTaskData workOrderTaskData = ((OperationTypeReasonAdapter) spinnerWorkOrderTypeReason.Adapter).GetWorkOrderTaskData(
                spinnerWorkOrderTypeReason.SelectedItemPosition);

            var executionReason = workOrderTaskData == null ? string.Empty : workOrderTaskData.Caption;
            
            // Dismissed only after both spinners are read, since they are looked up inside the
            // dialog.
            startOperationDialog.Dismiss();

            // spustenie mimoriadnej prace
            var intent = new Intent(this, typeof(EndWorkOrderActivity));
            intent.PutExtra("INSTALLATION_BIZ_ID", selectedInstallation.BizId);
            intent.PutExtra("WORK_ORDER_TYPE_BIZ_ID", workOrderType.BizId);
            intent.PutExtra("EXECUTION_REASON", executionReason);

            // With ReorderToFront, an EndWorkOrderActivity already in the task is brought forward
            // instead of a second copy being created.
            intent.AddFlags(ActivityFlags.ReorderToFront);
            StartActivity(intent);
            AnimatorHelper.SlideIn(this);
        }

        private void openBlockDialog(object sender, EventArgs e) {
            blockDialog = DialogHelper.CreateBlockDialog(this, TorvotorApp.AppContext.User, blockUser);
            blockDialog.Show();
        }

        private void blockUser(object sender, BlockUserRequest e) {
            blockDialog.Dismiss();

            // BlockedTime counts minutes from now in UTC. A value of 30 blocks the worker until 30
            // minutes after the confirmation.
            var blockedTime = DateTime.UtcNow.AddMinutes(e.BlockedTime);
            WorkerHelper.BlockWorker(TorvotorApp.AppContext.User, e.BlockedReason, blockedTime);
            // Makes OnCreateOptionsMenu run again, so the header button switches to the unblock
            // icon and handler.
            this.InvalidateOptionsMenu();
        }

        private void openUnblockDialog(object sender, EventArgs e) {
            // The last argument is the cancel action, which only closes the dialog held in
            // blockDialog.
            blockDialog = DialogHelper.CreateConfirmationDialog(this, Resource.String.workerUnblockDialogTitle, Resource.String.workerUnblockDialogMessage,
                                                                Resource.String.btnDialogOk, Resource.String.btnDialogCancel, unblockUser, (param, args) => { blockDialog.Dismiss(); });
            blockDialog.Show();
        }

        private void unblockUser(object sender, EventArgs e) {
            blockDialog.Dismiss();

            WorkerHelper.UnblockWorker(TorvotorApp.AppContext.User);
            // Rebuilds the menu, so the button returns to the block icon and handler.
            this.InvalidateOptionsMenu();
        }

        protected void customizeActionBar() {
            ActionBar.SetTitle(Resource.String.siteInstallationsTitle);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetIcon(Resource.Drawable.ic_launcher);
            ActionBar.SetDisplayUseLogoEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetDisplayShowHomeEnabled(true);
        }
    }
}
