/*
 * Builds one wizard step from the work-order type's task data through DataInputAdapter, which is
 * seeded with DataToLoad. Each change the adapter reports re-evaluates CanGoNext for both the
 * continue button and the activity's swipe state. ToTaskData and CanGoNext read the adapter's
 * Items, so OnCreateView must have run before either is used.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Adapters.DataInput;
using Torvotor.Core.DataAccess.Model;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    /// <summary>
    /// Wizard step with one input per task data of the work-order type; it can go on once every
    /// mandatory input is filled. The task data keeps the filled values by task data BizId.
    /// </summary>
    public class DataInputFragment : BaseEndWorkOrderFragment
    {
        private DataInputAdapter dataInputAdapter;
        private Button continueButton;

        public IList<WorkOrderTaskData> TaskData { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.end_data_input, container, false);

            dataInputAdapter = new DataInputAdapter(Activity, TaskData, DataToLoad);
            dataInputAdapter.ItemChanged += delegate
            {
                continueButton.Enabled = CanGoNext;
                FragmentSelected();
            };
            view.FindViewById<ListView>(Resource.Id.dataInputListView).Adapter = dataInputAdapter;

            continueButton = view.FindViewById<Button>(Resource.Id.next_button);
            continueButton.Enabled = CanGoNext;
            continueButton.Click += delegate { OnCompleted(this); };

            return view;
        }

        public override void FragmentSelected()
        {
            ((EndWorkOrderActivity)Activity).Swipe(CanGoNext);
        }

        public override Dictionary<string, object> ToTaskData()
        {
            // Unfilled inputs are left out; keys come from each input's Key, and a duplicate key
            // makes ToDictionary throw.
            return dataInputAdapter.Items.Where(input => input.IsFilled).ToDictionary(input => input.Key, input => input.Value);
        }

        protected override bool CanGoNext
        {
            // An empty input list passes, since All is true for no items; one unfilled mandatory
            // input blocks the step unless it is Optional.
            get { return Optional || dataInputAdapter.Items.All(input => input.IsFilled || !input.IsMandatory); }
        }
    }
}
