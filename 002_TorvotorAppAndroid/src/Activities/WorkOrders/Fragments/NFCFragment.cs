/*
 * Records an NFC tag string as one step of ending a work order. On resume it looks up the device's
 * default NFC adapter and, if there is one, turns on foreground dispatch so tag intents are sent
 * back to EndWorkOrderActivity. The tag text arrives through the public ReceivingTag, which is
 * called from saved DataToLoad when the view is created or by any caller. ReceivingTag shows the
 * tag on a label and unlocks the continue button. ToTaskData saves that label text under "Tag".
 */
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvotor.Common.Logging;
using System;
using System.Collections.Generic;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    public class NFCFragment : BaseEndWorkOrderFragment
    {
        private ViewGroup view;
        private NfcAdapter nfcAdapter;
        private TextView nfcMessage;
        private Boolean nfcCaptured;
        private Button continueButton;
        /// <summary>
        /// Set by OnResume to say whether an adapter was found; OnPause checks it before touching
        /// nfcAdapter.
        /// </summary>
        private Boolean nfcEnabled = true;

        #region Overrrides
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = (ViewGroup)inflater.Inflate(Resource.Layout.end_nfc, container, false);
            nfcMessage = view.FindViewById<TextView>(Resource.Id.end_nfc_nfcCaptured);

            continueButton = view.FindViewById<Button>(Resource.Id.next_button);
            // CanGoNext is true only when the step is optional or a tag is already captured.
            continueButton.Enabled = this.CanGoNext;
            continueButton.Click += delegate { this.OnCompleted(this); };

            // Runs after nfcMessage, view and continueButton are assigned because ReceivingTag
            // uses all three.
            if (DataToLoad.ContainsKey("Tag"))
                ReceivingTag((String)DataToLoad["Tag"]);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            nfcAdapter = NfcAdapter.GetDefaultAdapter(this.Activity);
            if (nfcAdapter == null)
            {
                nfcEnabled = false;
                // A tag restored from earlier stays on the label, which ToTaskData saves.
                if (!nfcCaptured)
                    nfcMessage.Text = GetString(Resource.String.nfc_unsupported_reader);
            }
            else
            {
                nfcEnabled = true;
                readNFCTag();
            }
        }

        public override void OnPause()
        {
            // The nfcEnabled test comes first so IsEnabled is never read on a null adapter; if NFC
            // is switched off, dispatch is not disabled.
            if (this.nfcEnabled && this.nfcAdapter.IsEnabled)
                this.nfcAdapter.DisableForegroundDispatch(this.Activity);

            base.OnPause();
        }
        #endregion

        #region Public Methods
        public override void FragmentSelected()
        {
            ((EndWorkOrderActivity)this.Activity).Swipe(this.CanGoNext);
        }

        public override Dictionary<string, object> ToTaskData()
        {
            // Returns null rather than an empty dictionary when no tag was captured.
            if (this.nfcCaptured)
            {
                ApplicationLogging.LogInfo("To task data for fragment {0}", ToTaskDataId);
                var data = new Dictionary<string, object>();
                data.Add("Tag", nfcMessage.Text);
                return data;
            }
            else
                return null;
        }

        public void ReceivingTag(String tagString)
        {
            // A null or empty tag changes nothing, so the step stays locked.
            if (!String.IsNullOrEmpty(tagString))
            {
                nfcMessage.Text = tagString;
                view.FindViewById<ImageView>(Resource.Id.end_nfc_nfcImage).SetImageResource(Resource.Drawable.tick64);
                continueButton.Enabled = true;
                this.nfcCaptured = true;
                // Tells the activity that swiping forward is now allowed.
                this.FragmentSelected();
            }
        }
        #endregion

        #region Auxiliar Methods
        private void readNFCTag()
        {
            // Create an intent filter for when an NFC tag is discovered.
            IntentFilter tagDiscovered = new IntentFilter(NfcAdapter.ActionTagDiscovered);

            // When an NFC tag is detected, Android will use the PendingIntent to come back to this activity.
            // It will also call the OnNewIntent method so you can process the tag.
            Intent nfcIntent = new Intent(this.Activity, typeof(EndWorkOrderActivity)).AddFlags(ActivityFlags.SingleTop);

            // An array of IntentFilter objects
            IntentFilter[] intentFilter = new IntentFilter[] { tagDiscovered };

            // This PendingIntent is used as a parameter to the ForegroundDispatch
            PendingIntent pendingIntent = PendingIntent.GetActivity(this.Activity, 0, nfcIntent, 0);

            // Only TagDiscovered intents are filtered, with no tech lists, and this is registered
            // again on every resume.
            this.nfcAdapter.EnableForegroundDispatch(this.Activity, pendingIntent, intentFilter, null);
        }
        #endregion

        #region Public Members
        protected override bool CanGoNext
        {
            // An optional step can be passed without a tag.
            get { return this.Optional || nfcCaptured; }
        }
        #endregion
    }
}
