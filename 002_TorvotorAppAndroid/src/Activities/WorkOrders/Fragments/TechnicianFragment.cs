/*
 * Runs the technician step of ending a work order. The add button starts a worker-picking activity
 * for a result, and AddTechnician then looks a worker up by unique id and appends it to the list.
 * A long press on a row removes that worker. After each change, updateTechniciansList shows either
 * the list or the empty-list text. Continue raises OnCompleted for this fragment, and CanGoNext is
 * always true, so the step never blocks moving on.
 */
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Torvotor.App.Android.Adapters;
using Android.Content;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    /// <summary>
    /// Callback that receives the end-work-order step which has just finished.
    /// </summary>
    public delegate void Completed (BaseEndWorkOrderFragment fragment);

	public class TechnicianFragment: BaseEndWorkOrderFragment
	{
		ViewGroup view;
		Button continueButton;
        ImageButton addTechnicianButton;
        ListView selectedTechniciansList;
        TextView emptyTechniciansListTextView;

        WorkersApadter workersApadter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
		{
            view = (ViewGroup)inflater.Inflate(Resource.Layout.Fragment_Technician, container, false);
            selectedTechniciansList = view.FindViewById<ListView>(Resource.Id.SelectedTechniciansListView);
            workersApadter = new WorkersApadter(Activity, new List<Core.DataAccess.Model.Worker>());
            selectedTechniciansList.Adapter = workersApadter;
            // A long press on a row removes that worker from the selection.
            selectedTechniciansList.ItemLongClick += removeWorker;

            emptyTechniciansListTextView = view.FindViewById<TextView>(Resource.Id.EmptyTechnicianTextView);

            addTechnicianButton = view.FindViewById<ImageButton>(Resource.Id.AddTechnicianImgbtn);
            addTechnicianButton.Click += delegate
            {
                var intent = new Intent(Activity.ApplicationContext, typeof(Activities.WorkOrders.WorkersActivity));
                // The request code is sent both as an extra and as the result code, so the picking
                // activity can read which request it is serving.
                intent.PutExtra("RequestCodeWorkerActivity", Constants.SelectWorkerActivityId);
                // Started on the host Activity, so the picked result arrives in that activity's
                // OnActivityResult, not in this fragment.
                Activity.StartActivityForResult(intent, Constants.SelectWorkerActivityId);      
			};
            continueButton = view.FindViewById<Button>(Resource.Id.continueButton);
            continueButton.Enabled = CanGoNext;
            continueButton.Click += delegate
            {
                OnCompleted(this);
            };

            // Runs once before the view is returned, so the fresh, empty list starts hidden behind
            // the empty-list text.
            updateTechniciansList();
            return view;
		}

        void updateTechniciansList()
        {
            // Both lines test the same count, so exactly one of the list and the empty text is
            // visible.
            selectedTechniciansList.Visibility = (selectedTechniciansList.Adapter.Count > 0 ? ViewStates.Visible : ViewStates.Gone);
            emptyTechniciansListTextView.Visibility = (selectedTechniciansList.Adapter.Count > 0 ? ViewStates.Gone : ViewStates.Visible);
        }

        void removeWorker(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // The clicked position indexes the adapter's Items list directly.
            var technician = workersApadter.Items[e.Position];
            workersApadter.Items.Remove(technician);
            workersApadter.NotifyDataSetChanged();

            updateTechniciansList();
        }

        public void AddTechnician(long workerUniqueId)
        {
            // Searches the full worker list from the worker service for a matching UniqueId.
            var worker =
                Core.Service.Impl.WorkerService.Instance.GetWorkers().FirstOrDefault(w => w.UniqueId == workerUniqueId);
            workersApadter.Items.Add(worker);
            workersApadter.NotifyDataSetChanged();

            updateTechniciansList();
        }

        /// <summary>
        /// Tells the host activity whether swiping to the next step is allowed.
        /// </summary>
        public override void FragmentSelected()
        {
			((EndWorkOrderActivity)Activity).Swipe (CanGoNext);
		}

        public override Dictionary<string, dynamic> ToTaskData()
        {
            // This step contributes no task data.
            return null;
        }

        protected override bool CanGoNext
        {
            get 
            { 
                return true;
            }
        }
	}
}
