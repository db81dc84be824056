/*
 * Lets the user record the materials consumed on a work order as one step of the wizard.
 * OnCreateView writes amounts saved in DataToLoad into the MaterialGroups the activity set and
 * binds them to the list. A tapped group leaves as JSON for ConsumedAssetsActivity and comes back
 * through ReceivingMaterialGroup, which swaps it in and re-checks CanGoNext. MaterialGroups must
 * be set before the view is created.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Model.Materials;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    /// <summary>
    /// Wizard step listing the material groups of the work-order type; each group is edited in
    /// ConsumedAssetsActivity. The task data keeps the entered amounts by asset type BizId.
    /// </summary>
    public class ConsumedAssetFragment : BaseEndWorkOrderFragment
    {
        /// <summary>
        /// Request code for ConsumedAssetsActivity; the request is started on the activity, so it
        /// is the activity's result handler that must recognise this value.
        /// </summary>
        public const int ConsumedAssetsRequestCode = 19749;

        private MaterialGroupsAdapter materialGroupsAdapter;
        private Button continueButton;

        public List<MaterialGroupData> MaterialGroups { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.end_consumed_assets, container, false);

            // A material whose asset type BizId is a key of DataToLoad gets that value, cast back
            // to the string ToTaskData stored; other materials keep theirs, and an empty
            // DataToLoad changes nothing.
            foreach (var material in MaterialGroups.SelectMany(group => group.MaterialData))
            {
                if (DataToLoad.ContainsKey(material.AssetType.BizId))
                    material.Value = (string)DataToLoad[material.AssetType.BizId];
            }

            materialGroupsAdapter = new MaterialGroupsAdapter(Activity, MaterialGroups);
            materialGroupsAdapter.EditMaterialGroup += editMaterialGroup;
            view.FindViewById<ListView>(Resource.Id.materialGroupsListView).Adapter = materialGroupsAdapter;

            continueButton = view.FindViewById<Button>(Resource.Id.next_button);
            continueButton.Enabled = CanGoNext;
            // OnCompleted is invoked without a null check, so the activity must set it before the
            // button can be clicked.
            continueButton.Click += delegate { OnCompleted(this); };

            return view;
        }

        public override void FragmentSelected()
        {
            ((EndWorkOrderActivity)Activity).Swipe(CanGoNext);
        }

        public override Dictionary<string, object> ToTaskData()
        {
            // Materials with no value are left out. For example, materials A="3" and B=null give
            // {A: "3"}; two materials in any groups sharing an asset type BizId make ToDictionary
            // throw.
            return MaterialGroups.SelectMany(group => group.MaterialData).Where(material => material.Value != null)
                .ToDictionary(material => material.AssetType.BizId, material => (object)material.Value);
        }

        /// <summary>
        /// Takes the group ConsumedAssetsActivity returned in place of the one with the same group.
        /// </summary>
        public void ReceivingMaterialGroup(string json)
        {
            var group = JsonConvert.DeserializeObject<MaterialGroupData>(json);
            // The deserialized group is a new object, so it is matched by GroupAssetType.UniqueId
            // rather than by reference; a group with no match is dropped.
            var index = MaterialGroups.FindIndex(g => g.GroupAssetType.UniqueId == group.GroupAssetType.UniqueId);
            if (index >= 0)
            {
                MaterialGroups[index] = group;
                materialGroupsAdapter.NotifyDataSetChanged();
                continueButton.Enabled = CanGoNext;
                FragmentSelected();
            }
        }

        private void editMaterialGroup(MaterialGroupData group)
        {
            var intent = new Intent(Activity, typeof(ConsumedAssetsActivity));
            intent.PutExtra(Constants.WorkOrderTypeItems, JsonConvert.SerializeObject(group));
            // Started on the activity, which hands the result to ReceivingMaterialGroup.
            Activity.StartActivityForResult(intent, ConsumedAssetsRequestCode);
        }

        protected override bool CanGoNext
        {
            // An optional step can always go on; otherwise at least one material in any group
            // needs a value, so groups whose materials are all null give false.
            get { return Optional || MaterialGroups.Any(group => group.MaterialData.Any(material => material.Value != null)); }
        }
    }
}
