/*
 * Base for work-order fragments that share a loading spinner. A subclass must call
 * initilizeLoadingProgress on its view before showLoadingProgress, because the spinner field stays
 * null until then.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Torvotor.App.Android.Activities.WorkOrders.Fragments
{
    public abstract class BaseWorkOrdersFragment : global::Android.Support.V4.App.Fragment
    {
        private ProgressBar loadingProgress;

        public abstract override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState);

        protected abstract void customizeActionBar();

        protected void initilizeLoadingProgress(ViewGroup view)
        {
            loadingProgress = view.FindViewById<ProgressBar>(Resource.Id.workOrderLoadingProgress);
            // The spinner starts hidden until showLoadingProgress(true) is called.
            loadingProgress.Visibility = ViewStates.Gone;
        }

        protected void showLoadingProgress(bool show)
        {
            loadingProgress.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }
    }    
}
