/*
 * Lists every worker except the signed-in user, compared by UniqueId. What a tap does depends on
 * the RequestCode extra: when it equals Constants.WorkerActivityId, an outgoing call to that
 * worker starts and the screen stays open. Otherwise the worker's UniqueId goes back under
 * Constants.WorkerUniqueId with Result.Ok and the screen finishes.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Torvotor.App.Android.Adapters;
using Torvotor.App.Android.Helpers;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Core.Service.Impl;

namespace Torvotor.App.Android.Activities.WorkOrders
{
    /// <summary>
    /// The other workers: a tap calls the worker when started for a call (19747), otherwise
    /// returns the worker's id to the caller (19748).
    /// </summary>
    [Activity(Label = "Workers", Theme = "@style/Torvotor.App", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WorkersActivity : Activity
    {
        private WorkersApadter workersApadter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Workers);

            // The list is built once in OnCreate, so it reflects the workers known at that moment.
            workersApadter = new WorkersApadter(this, WorkerService.Instance.GetWorkers().Where(w => w.UniqueId != TorvotorApp.AppContext.User.UniqueId).ToList());
            ListView workersListView = FindViewById<ListView>(Resource.Id.workersListView);
            workersListView.Adapter = workersApadter;
            workersListView.ItemClick += workerSelected;
        }

        private void workerSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            Worker worker = workersApadter[e.Position];
            // Intent.Extras is read without a null check, so callers must pass extras; a missing
            // RequestCode reads as 0 and falls through to returning a result.
            if (Intent.Extras.GetInt(Constants.RequestCode) == Constants.WorkerActivityId)
            {
                // The call's hang-up finishes this screen.
                WebConferenceHelper.OutgoigCall(this, worker.UniqueId);
                return;
            }

            Intent result = new Intent();
            result.PutExtra(Constants.WorkerUniqueId, worker.UniqueId);
            SetResult(Result.Ok, result);
            Finish();
        }
    }
}
