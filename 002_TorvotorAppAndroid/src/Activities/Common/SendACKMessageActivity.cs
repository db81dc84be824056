/*
 * Shows a dialog about newly assigned work orders, driven by the two counts passed in the starting
 * intent. Scheduled orders (count above zero) get an Accept button that sends an acknowledgement
 * for the IDs in the intent and then closes the dialog, plus a visible Cancel button. With only
 * flexible orders, an OK button just closes it. The back key and touches outside are both blocked,
 * so one of the buttons must close it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.Core.Service.Impl;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Torvotor.App.Android.Activities.Common
{
    [Activity(Label = "SendACKMessageActivity", Theme = "@android:style/Theme.Dialog", NoHistory = true, LaunchMode = LaunchMode.SingleInstance)]
    public class SendACKMessageActivity : Activity
    {
        /// <summary>
        /// Read once in OnCreate and then used to pick the description, the OK button's text and
        /// handler, and the Cancel button's visibility.
        /// </summary>
        private int scheduledWorkOrdersCounts;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // GetInt returns 0 for a missing key, so an intent without counts ends up in the
            // close-only case.
            scheduledWorkOrdersCounts = this.Intent.Extras.GetInt("Scheduled.WorkOrders.Counts");
            var flexibleWorkOrdersCounts = this.Intent.Extras.GetInt("Flexible.WorkOrders.Counts");

            // Android requires window features to be requested before SetContentView, so this call
            // must stay above it.
            Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.SendMessage);
            SetFinishOnTouchOutside(false);

            var messageTextView = FindViewById<TextView>(Resource.Id.sendMessageTitleTextView);
            messageTextView.SetText(Resource.String.New_work_order);

            messageTextView = FindViewById<TextView>(Resource.Id.sendMessageDescriptionTextView);
            // With no scheduled and no flexible orders, neither branch runs and the description
            // keeps the layout's own text.
            if (this.scheduledWorkOrdersCounts > 0)
            {
                messageTextView.SetText(Resource.String.One_new_wo_assigned);
            }

            if (this.scheduledWorkOrdersCounts == 0 && flexibleWorkOrdersCounts > 0)
            {
                messageTextView.SetText(Resource.String.Flex_is_avail);
            }

            var okButton = FindViewById<Button>(Resource.Id.okButton);
            okButton.SetText(this.scheduledWorkOrdersCounts > 0 ? Resource.String.Accept : Resource.String.Ok);
            if (this.scheduledWorkOrdersCounts > 0)
            {
                okButton.Click += onSendMessage;
            }
            else
            {
                okButton.Click += onCloseMessage;
            }

            var cancelButton = FindViewById<Button>(Resource.Id.cancelButton);
            cancelButton.Visibility = this.scheduledWorkOrdersCounts > 0 ? ViewStates.Visible : ViewStates.Gone;
            cancelButton.SetText(Resource.String.Close_Cancel);
            cancelButton.Click += onCloseMessage;
        }

        /// <summary>
        /// Left empty so the back key can't dismiss the dialog; only the buttons close it.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        private void onSendMessage(object sender, EventArgs e)
        {
            var bizIdsValue = Intent.Extras.GetString("WORK_ORDER_BIZ_ID");
            // The extra is a comma-separated list, so "A1,B2" gives ["A1", "B2"]; parts aren't
            // trimmed, so "A1, B2" gives "A1" and " B2".
            var bizIds = bizIdsValue.Split(',').ToList();

            // The send runs on a thread-pool task and isn't awaited, so the dialog closes at once
            // without waiting for it.
            Task.Run(() =>
            {
                WorkOrderService.Instance.SendWorkerAck(TorvotorApp.AppContext.User.UniqueId, bizIds);
            });

            onCloseMessage(sender, e);
        }

        private void onCloseMessage(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
