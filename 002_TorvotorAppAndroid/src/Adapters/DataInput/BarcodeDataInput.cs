/*
 * Data entry row for a barcode, stored as a string that starts empty. The user can type into a
 * text field or fill it from a camera scan. The scan button carries the field in its Tag, so a
 * scan result is written into the text field and reaches Value through the same TextChanged
 * handler as typed input. The list recycles rows, so each bind rechecks the view holder type and
 * tags the field with this item's key before setting its text.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;
using ZXing.Mobile;

namespace Torvotor.App.Android.Adapters.DataInput {
    public class BarcodeDataInput : AbstractDataInput {

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in an Android view Tag.
        /// </summary>
        internal class BarcodeViewHolder : Java.Lang.Object {
            public TextView TextTitle { get; set; }
            public EditText TextInput { get; set; }
        }

        public BarcodeDataInput(Context context, WorkOrderTaskData workOrderTaskData) : base(context, workOrderTaskData) {
            Value = string.Empty;
        }

        private void onBarcodeChange(object sender, TextChangedEventArgs e) {

            var textBox = ((EditText)sender);
            // hodnota je nastavena synteticky v metode GetView v zavislosti pre ktory DataInput riadok
            // doslo ku zmene prechadzame metodu, potrebujeme teda ignorovat tie volania, ktore
            // nemaju po obnove listu spravnu hodnotu
            if ((string) textBox.Tag == item.BizId) {

                // Uses the same rule for strings as the Value setter, so IsFilled follows the text
                // even before Value is assigned below.
                IsFilled = !string.IsNullOrEmpty(((TextView)sender).Text);
                // ItemChanged fires only for a real change. Rebinding a row sets the field to the
                // stored value, which compares equal and raises nothing.
                if ((string) Value != ((TextView) sender).Text) {
                    RiseItemChangedEvent();
                }
                Value = ((TextView)sender).Text;
            }
        }

        private async void scanBarcode(object sender, EventArgs e) {
            var scanner = new MobileBarcodeScanner(context);
            var result = await scanner.Scan();

            // A null result means the scan produced nothing, and the field is left as it was.
            if (result != null) {
                EditText textBarcode = (EditText) ((Button) sender).Tag;
                textBarcode.Text = result.Text;
            }
        }

        public override View GetView(View convertView, out View actionableView) {

            BarcodeViewHolder parent = null;

            // A recycled view from another input type has a different holder in its Tag, so the
            // layout is inflated again.
            if (convertView == null || convertView.Tag.GetType() != typeof (BarcodeViewHolder)) {
                LayoutInflater inflater = LayoutInflater.From(context);
                convertView = inflater.Inflate(Resource.Layout.DataInputBarcode, null);

                parent = new BarcodeViewHolder();
                parent.TextTitle = convertView.FindViewById<TextView>(Resource.Id.dataInputBarcodeTitle);
                parent.TextInput = convertView.FindViewById<EditText>(Resource.Id.dataInputBarcodeText);

                Button buttonScan = convertView.FindViewById<Button>(Resource.Id.dataInputBarcodeScanButton);
                buttonScan.Tag = parent.TextInput;
                buttonScan.Click += scanBarcode;

                convertView.Tag = parent;
                convertView.SetTag(Resource.Id.dataInputBarcodeTitle, parent.TextTitle);
                convertView.SetTag(Resource.Id.dataInputBarcodeText, parent.TextInput);

            }
            else {
                parent = (BarcodeViewHolder)convertView.Tag;
            }
            // Set on every bind, as a recycled view may come from a row with the other setting.
            UpdateMandatoryFlag(convertView);

            // This removes only this instance's delegate, so handlers added by other inputs that
            // were bound to this view earlier stay attached. The BizId tag guard in
            // onBarcodeChange makes those handlers ignore the text set here.
            parent.TextInput.TextChanged -= onBarcodeChange;
            parent.TextInput.TextChanged += onBarcodeChange;

            parent.TextTitle.Text = item.Caption;
            // The tag is set before the text, so the TextChanged raised by the assignment below
            // passes this item's guard and is ignored by the other handlers.
            parent.TextInput.Tag = item.BizId;

            parent.TextInput.Text = Value.ToString();
            
            actionableView = parent.TextInput;
            return convertView;
        }   

        public override bool HasAnActionableView
        {
            get
            {
                return true;
            }
        }
    }
}
