/*
 * Shows one work order, loaded by the BizId in the intent, with two actions. The multimedia button
 * opens MultimediaActivity with the order's BizId and, when there is one, its site's BizId. The
 * start button opens EndWorkOrderActivity for a result under EndWorkOrderRequestCode.
 * OnActivityResult closes this screen only when that request comes back with Result.Ok, so a
 * wizard left any other way returns here. Each navigation step is paired with an AnimatorHelper
 * slide.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Helpers;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Activities.WorkOrders
{
    /// <summary>
    /// Shows a work order (WORK_ORDER_BIZ_ID, and DISPLACMENT_TIME when the list computed one)
    /// with the entry to its multimedia; Start opens the end-work-order wizard, and this screen
    /// closes once the wizard has finished the order.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App", Label = "StartWorkOrderActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class StartWorkOrderActivity : Activity
    {
        /// <summary>
        /// Ties the wizard's result to this screen in OnActivityResult.
        /// </summary>
        private const int EndWorkOrderRequestCode = 19750;

        private WorkOrder workOrder;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.StartWorkOrder);

            // The lookup result is used without a null check, so the BizId extra must name a known
            // order.
            workOrder = WorkOrderService.Instance.GetWorkOrderByBizId(Intent.GetStringExtra(Constants.WorkOrderBizId));
            var site = workOrder.TargetSite;

            // A missing site or type gives empty text rather than hiding the view.
            FindViewById<TextView>(Resource.Id.siteTextView).Text = site != null ? site.Description : string.Empty;
            // The order's own DestinationAddress wins; the site's complete address is shown only
            // when that is null or empty and a site exists, otherwise the empty address is shown
            // as it is.
            FindViewById<TextView>(Resource.Id.addressTextView).Text =
                String.IsNullOrEmpty(workOrder.DestinationAddress) && site != null ? site.GetCompleteAddress() : workOrder.DestinationAddress;
            FindViewById<TextView>(Resource.Id.descriptionTextView).Text = workOrder.Description;

            var type = workOrder.WorkOrderType;
            FindViewById<TextView>(Resource.Id.workorderTypeTextView).Text = type != null ? type.Caption : string.Empty;
            var durationTextView = FindViewById<TextView>(Resource.Id.ExpectedDurationTextView);
            // MinTime is taken as minutes and shown as hours and minutes: 90 gives "01:30 h", and
            // 1500 shows "01:00" because hh leaves out whole days.
            durationTextView.Visibility = type != null && type.MinTime.HasValue ? ViewStates.Visible : ViewStates.Gone;
            if (type != null && type.MinTime.HasValue)
                durationTextView.Text = string.Format("{0}: {1} h", GetString(Resource.String.expected_duration), TimeSpan.FromMinutes(type.MinTime.Value).ToString(@"hh\:mm"));

            var plannedTimeTextView = FindViewById<TextView>(Resource.Id.plannedTimeTextView);
            plannedTimeTextView.Visibility = workOrder.PlannedTime.HasValue ? ViewStates.Visible : ViewStates.Gone;
            if (workOrder.PlannedTime.HasValue)
                plannedTimeTextView.Text = string.Format("{0}: {1}", GetString(Resource.String.planned_time), workOrder.PlannedTime.Value.ToString(Constants.datetime_format));

            TimeSpan displacement;
            var displacementTextView = FindViewById<TextView>(Resource.Id.displacementTextView);
            // A missing or unparsable extra makes TryParse fail and hides the view, with
            // displacement left at zero.
            displacementTextView.Visibility = TimeSpan.TryParse(Intent.GetStringExtra(Constants.DisplacementTime), out displacement) ? ViewStates.Visible : ViewStates.Gone;
            // The custom hh format writes no sign, so a minus is added by hand and Duration gives
            // the absolute value: "-00:15:00" shows as "-00:15 h".
            displacementTextView.Text = string.Format("{0}: {1}{2:hh\\:mm} h", GetString(Resource.String.displacement_time), displacement < TimeSpan.Zero ? "-" : string.Empty, displacement.Duration());

            FindViewById<Button>(Resource.Id.multimediaButton).Click += openMultimedia;
            FindViewById<Button>(Resource.Id.startWorkOrderButton).Click += startWorkOrder;

            // An order without a type is titled by its BizId.
            ActionBar.Title = type != null ? type.Caption : workOrder.BizId;
            ActionBar.SetIcon(Resource.Drawable.actionbar_logo);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up button closes the screen like Back, with the same slide-out.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
                AnimatorHelper.SlideOut(this);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            AnimatorHelper.SlideOut(this);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == EndWorkOrderRequestCode && resultCode == Result.Ok)
                Finish();
        }

        private void openMultimedia(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(MultimediaActivity));
            intent.PutExtra(Constants.WorkOrderBizId, workOrder.BizId);
            // The site id is only added when the order has a target site.
            if (workOrder.TargetSite != null)
                intent.PutExtra(Constants.SiteBizId, workOrder.TargetSite.BizId);
            StartActivity(intent);
            AnimatorHelper.SlideIn(this);
        }

        private void startWorkOrder(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(EndWorkOrderActivity));
            intent.PutExtra(Constants.WorkOrderBizId, workOrder.BizId);
            StartActivityForResult(intent, EndWorkOrderRequestCode);
            AnimatorHelper.SlideIn(this);
        }
    }
}
