/*
 * Lets the user review one material group passed in as JSON under "WORK_ORDER_TYPE_ITEMS" and
 * hands it back. The group's MaterialData fills the list through the adapter, and its asset type
 * caption becomes the title. Accept serializes Item back under the same key and returns Result.Ok.
 * Home finishes without setting a result.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Newtonsoft.Json;

using Torvotor.App.Android.Model.Materials;
using Torvotor.App.Android.Adapters;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    [Activity(Theme = "@style/Torvotor.App", MainLauncher = false, Label = "ConsumedAssetsActivity", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class ConsumedAssetsActivity : Activity
    {
        private ListView assetsListView;
        private ConsumedAssetAdapter adapter;
        private Button acceptButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ConsumedAssets);

            // Item must be set here before the adapter is built and before customizeActionBar,
            // since both read from it.
            Item = JsonConvert.DeserializeObject<MaterialGroupData>(Intent.GetStringExtra("WORK_ORDER_TYPE_ITEMS"));

            adapter = new ConsumedAssetAdapter(this, Item.MaterialData);
            assetsListView = FindViewById<ListView>(Resource.Id.assetListView);
            assetsListView.Adapter = adapter;
            acceptButton = FindViewById<Button>(Resource.Id.acceptConsumedAssetsButton);
            acceptButton.Click += acceptButtonClick;

            customizeActionBar();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            if (id == global::Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void customizeActionBar()
        {
            ActionBar.Title = Item.GroupAssetType.Caption;
            this.ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetIcon(Resource.Drawable.actionbar_logo);
            ActionBar.SetDisplayUseLogoEnabled(true);
            // Turned on above and off here, so the up arrow ends up hidden while the home icon
            // stays shown.
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetDisplayShowHomeEnabled(true);
        }

        private void acceptButtonClick(object sender, EventArgs e)
        {
            var resultIntent = new Intent();
            // The reply uses the same extra key as the request, so the caller reads the group back
            // the same way it sent it.
            resultIntent.PutExtra("WORK_ORDER_TYPE_ITEMS", JsonConvert.SerializeObject(Item));
            SetResult(global::Android.App.Result.Ok, resultIntent);
            this.Finish();
        }

        /// <summary>
        /// Holds the group from deserialization in OnCreate until Accept serializes it into the
        /// result.
        /// </summary>
        public MaterialGroupData Item { get; set; }
    }
}
