/*
 * Builds the wizard's steps once, at creation, from either a stored work order or an on-the-spot
 * type, site and installation. A view pager moves through them by swipes, by Previous and by Next.
 * Each step reports completion through stepCompleted, which stores its task data in the
 * OrderContext under the step's ToTaskDataId and moves on; past the last step, finishOrder hands
 * everything to the context. For a stored order the file key comes from its BizId. An on-the-spot
 * operation gets a fresh Guid and is never written to file. Results from NFC intents and started
 * activities are routed to the step fragments held in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Activities.WorkOrders.Fragments;
using Torvotor.App.Android.Adapters.ViewPager;
using Torvotor.App.Android.Helpers;
using Torvotor.App.Android.Model.Materials;
using Torvotor.App.Android.Services.Persistence;
using Torvotor.Common.Logging;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Runtime.Order;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Activities.WorkOrders
{
    /// <summary>
    /// The end-work-order wizard: NFC tag, technicians, the type's data inputs and consumed
    /// materials (when it has any) and pictures; completing the last step finishes the order.
    /// Started for a work order (WORK_ORDER_BIZ_ID) or for an operation started on the spot at a
    /// site or installation (WORK_ORDER_TYPE_BIZ_ID, EXECUTION_REASON). The steps' task data is
    /// saved when a step is completed and when the wizard pauses, so a reopened order starts with it.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App", Label = "EndWorkOrderActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class EndWorkOrderActivity : global::Android.Support.V4.App.FragmentActivity
    {
        /// <summary>
        /// The list's order is the pager's position order; showStep, stepCompleted and the Next
        /// button index into it.
        /// </summary>
        private readonly List<BaseEndWorkOrderFragment> steps = new List<BaseEndWorkOrderFragment>();
        private TorvotorViewPager viewPager;
        private Button previousButton;
        private Button nextButton;

        private NFCFragment nfcFragment;
        private TechnicianFragment technicianFragment;
        /// <summary>
        /// This stays null when the work-order type has no asset types, because that step is then
        /// not created.
        /// </summary>
        private ConsumedAssetFragment consumedAssetFragment;
        private PictureFragment pictureFragment;

        private WorkOrder workOrder;
        private WorkOrderType workOrderType;
        private Site site;
        private Installation installation;
        private OrderContext context;
        /// <summary>
        /// This is set only after context.Finish succeeds, so OnPause does not write the saved data
        /// back after the file has been deleted.
        /// </summary>
        private bool finished;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.EndWorkOrder);

            // loadOrder must run first: the context key reads workOrder, and createSteps reads
            // workOrderType, site and installation.
            loadOrder();
            // An on-the-spot operation gets a random key, and since saving is skipped when
            // workOrder is null, nothing of it is stored.
            context = new OrderContext(workOrder != null ? workOrder.BizId : Guid.NewGuid().ToString());

            // The views come first: a step restoring its data already calls Swipe.
            viewPager = FindViewById<TorvotorViewPager>(Resource.Id.endWorkOrderViewPager);
            previousButton = FindViewById<Button>(Resource.Id.previousStepButton);
            previousButton.Click += delegate { showStep(viewPager.CurrentItem - 1); };
            nextButton = FindViewById<Button>(Resource.Id.nextStepButton);
            // Next treats the shown step as completed with whatever data it currently holds.
            nextButton.Click += delegate { stepCompleted(steps[viewPager.CurrentItem]); };

            var adapter = new CustomFragmentPageAdapter(SupportFragmentManager, this);
            createSteps(adapter);
            viewPager.Adapter = adapter;
            // Swipes also go through showStep, so FragmentSelected runs for swiped pages too;
            // showStep then finds the pager already at that position.
            viewPager.PageSelected += (sender, e) => showStep(e.Position);

            ActionBar.Title = workOrderType.Caption;
            ActionBar.SetIcon(Resource.Drawable.actionbar_logo);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            // The first step is shown explicitly so its FragmentSelected runs and Previous starts
            // disabled.
            showStep(0);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (workOrder == null || finished)
                return;
            // A step not yet shown keeps the data it was given.
            foreach (var step in steps.Where(step => step.View != null))
            {
                // When a step returns null, any earlier value under its id stays in TaskData.
                var data = step.ToTaskData();
                if (data != null)
                    context.TaskData[step.ToTaskDataId] = data;
            }
            // The whole TaskData is saved, including entries restored from the file for steps not
            // shown yet.
            FilePersistenceService.Instance.Save(persistenceId, context.TaskData);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // A tag caught by the NFC step's foreground dispatch; its id in hex is the tag text.
            var tag = intent.Extras == null ? null : intent.Extras.Get(NfcAdapter.ExtraTag) as Tag;
            if (tag != null && nfcFragment != null)
                nfcFragment.ReceivingTag(BitConverter.ToString(tag.GetId()).Replace("-", string.Empty));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled or failed results are ignored.
            if (resultCode != Result.Ok)
                return;

            if (requestCode == Constants.CameraRequestCode)
                pictureFragment.ReceivingPictureACK();
            else if (requestCode == Constants.SelectWorkerActivityId)
                technicianFragment.AddTechnician(data.GetLongExtra(Constants.WorkerUniqueId, 0));
            else if (requestCode == ConsumedAssetFragment.ConsumedAssetsRequestCode)
                consumedAssetFragment.ReceivingMaterialGroup(data.GetStringExtra(Constants.WorkOrderTypeItems));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
                AnimatorHelper.SlideOut(this);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Lets the user swipe and press Next only while the shown step can go on.
        /// </summary>
        public void Swipe(bool canGoNext)
        {
            viewPager.Swipe = canGoNext;
            nextButton.Enabled = canGoNext;
        }

        private void loadOrder()
        {
            // A non-empty work-order BizId takes precedence. Type and site then come from that
            // order, and installation stays null.
            var workOrderBizId = Intent.GetStringExtra(Constants.WorkOrderBizId);
            if (!String.IsNullOrEmpty(workOrderBizId))
            {
                workOrder = WorkOrderService.Instance.GetWorkOrderByBizId(workOrderBizId);
                workOrderType = workOrder.WorkOrderType;
                site = workOrder.TargetSite;
                return;
            }

            var typeBizId = Intent.GetStringExtra(Constants.WorkOrderTypeBizId);
            // First throws InvalidOperationException when no type has the given BizId.
            workOrderType = WorkOrderService.Instance.GetWorkOrderTypes().First(type => type.BizId == typeBizId);
            var installationBizId = Intent.GetStringExtra(Constants.InstallationBizId);
            if (!String.IsNullOrEmpty(installationBizId))
            {
                // When an installation is given, its site is used and the site extra is not read.
                installation = InstallationService.Instance.GetInstallationByBizId(installationBizId);
                site = installation.Site;
            }
            else
                site = CustomerService.Instance.GetSiteByBizId(Intent.GetStringExtra(Constants.SiteBizId));
        }

        private void createSteps(CustomFragmentPageAdapter adapter)
        {
            // The tag is required only where the device can read one.
            steps.Add(nfcFragment = new NFCFragment { ToTaskDataId = Constants.EndNFC, Optional = NfcAdapter.GetDefaultAdapter(this) == null });
            steps.Add(technicianFragment = new TechnicianFragment { ToTaskDataId = Constants.Technicians, Optional = true });
            // The data-input step exists only when the type defines task data.
            if (workOrderType.TaskData.Count > 0)
                steps.Add(new DataInputFragment { ToTaskDataId = Constants.DataInput, TaskData = workOrderType.TaskData });

            // Asset types are grouped by GroupAssetType, one MaterialGroupData per group; for
            // example, three types in two groups give two groups, and the materials step is added.
            var materialGroups = WorkOrderService.Instance.GetAssetTypes(workOrderType).GroupBy(type => type.GroupAssetType)
                .Select(group => new MaterialGroupData { GroupAssetType = group.Key, MaterialData = group.Select(type => new MaterialData { AssetType = type }).ToList() })
                .ToList();
            if (materialGroups.Count > 0)
                steps.Add(consumedAssetFragment = new ConsumedAssetFragment { ToTaskDataId = Constants.ConsumedAsset, Optional = true, MaterialGroups = materialGroups });

            steps.Add(pictureFragment = new PictureFragment { ToTaskDataId = Constants.Picture, Optional = true, Site = site, Installation = installation });

            // Only a stored work order looks for saved data.
            var saved = workOrder == null ? null : FilePersistenceService.Instance.Load<Dictionary<string, object>>(persistenceId);
            if (saved != null)
                foreach (var entry in saved)
                    context.TaskData[entry.Key] = entry.Value;
            foreach (var step in steps)
            {
                step.OnCompleted = stepCompleted;
                if (saved != null && saved.ContainsKey(step.ToTaskDataId))
                    step.DataToLoad = (Dictionary<string, object>)saved[step.ToTaskDataId];
                adapter.AddFragment(step);
            }
        }

        private string persistenceId
        {
            // OrderKey is the work order's BizId for a stored order, so a reopened order finds its
            // file.
            get { return "EndWorkOrder_" + context.OrderKey; }
        }

        private void showStep(int position)
        {
            // Positions out of range are ignored; for example, Previous on step 0 asks for -1.
            if (position < 0 || position >= steps.Count)
                return;
            if (viewPager.CurrentItem != position)
                viewPager.CurrentItem = position;
            previousButton.Enabled = position > 0;
            // FragmentSelected runs every time a step is shown, not only the first time.
            steps[position].FragmentSelected();
        }

        private void stepCompleted(BaseEndWorkOrderFragment fragment)
        {
            var data = fragment.ToTaskData();
            if (data != null)
                context.TaskData[fragment.ToTaskDataId] = data;
            if (workOrder != null)
                FilePersistenceService.Instance.Save(persistenceId, context.TaskData);

            var position = steps.IndexOf(fragment);
            // With four steps, completing index 2 shows index 3, and completing index 3 finishes
            // the order.
            if (position < steps.Count - 1)
                showStep(position + 1);
            else
                finishOrder();
        }

        /// <summary>
        /// Gathers every step's task data and media and finishes the order through the Core; an
        /// order started on the spot also sends its site, installation, type and reason.
        /// </summary>
        private void finishOrder()
        {
            try
            {
                // Every step's data is gathered again here, including steps completed earlier, and
                // each step adds its media to the context.
                foreach (var step in steps)
                {
                    var data = step.ToTaskData();
                    if (data != null)
                        context.TaskData[step.ToTaskDataId] = data;
                    step.ToMultimediaData(context);
                }
                // With no work order, the operation's origin travels in TaskData.
                if (workOrder == null)
                {
                    context.TaskData[Constants.SiteBizId] = site.BizId;
                    context.TaskData[Constants.InstallationBizId] = installation != null ? installation.BizId : null;
                    context.TaskData[Constants.WorkOrderTypeBizId] = workOrderType.BizId;
                    context.TaskData[Constants.WorkOrderExecutionReason] = Intent.GetStringExtra(Constants.ExecutionReason);
                }
                context.Finish(TorvotorApp.AppContext.User.UniqueId);
                // The flag is set before the file is deleted, so a later OnPause does not save
                // again.
                finished = true;
                FilePersistenceService.Instance.Delete<Dictionary<string, object>>(persistenceId);

                // Ok tells the starting activity that the order was finished.
                SetResult(Result.Ok, null);
                Finish();
                AnimatorHelper.SlideOut(this);
            }
            catch (Exception e)
            {
                // When finishing fails, the wizard stays open with its data and shows the error
                // message.
                ApplicationLogging.LogError("EndWorkOrderActivity :: Error finishing the order", e);
                Toast.MakeText(this, e.Message, ToastLength.Long).Show();
            }
        }
    }
}
