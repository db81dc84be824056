/*
 * Hosts three work-order fragments in a view pager and mirrors them in the action bar's list
 * navigation, so the pager positions and the list entries must stay in the same order. The
 * pagePicked flag records whether the user has chosen a page other than the one shown. Once it is
 * set, GoToNonScheduledFragment no longer moves the pager. The scheduled fragment is kept in a
 * field so the block-dialog callbacks can refresh it after they block or unblock the current user.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Torvotor.App.Android.Activities.Settings;
using Torvotor.App.Android.Activities.UserProfile;
using Torvotor.App.Android.Activities.WorkOrders.Fragments;
using Torvotor.App.Android.Adapters.ViewPager;
using Torvotor.App.Android.Helpers;

namespace Torvotor.App.Android.Activities
{
    /// <summary>
    /// The work-order pages (scheduled, flexible, non-scheduled), picked in the action bar's
    /// list, with the call button and the entries to the profile and the settings.
    /// </summary>
    [Activity(Theme = "@style/Torvotor.App", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainMenuActivity : FragmentActivity, ActionBar.IOnNavigationListener
    {
        /// <summary>
        /// These indices follow the order of the AddFragment calls in OnCreate (0 scheduled, 1
        /// flexible, 2 non-scheduled); reordering those calls means updating them.
        /// </summary>
        private const int ScheduledPage = 0;
        private const int NonScheduledPage = 2;

        private TorvotorViewPager viewPager;
        private ScheduledWorkOrders scheduledWorkOrders;
        private Dialog blockDialog;
        /// <summary>
        /// Only OnNavigationItemSelected sets this, and nothing in this activity resets it.
        /// </summary>
        private bool pagePicked;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.MainMenu);

            // The scheduled fragment is kept in a field so blockUser and unblockUser can refresh
            // its list.
            scheduledWorkOrders = new ScheduledWorkOrders();
            scheduledWorkOrders.OnOpenBlockDialog = openBlockDialog;

            var pageAdapter = new CustomFragmentPageAdapter(SupportFragmentManager, this);
            pageAdapter.AddFragment(scheduledWorkOrders);
            pageAdapter.AddFragment(new FlexibleWorkOrdersFragment());
            pageAdapter.AddFragment(new NonScheduledWorkOrdersFragment());
            // Both the page titles and the navigation list come from spinner_options, so the
            // array's entries line up with the fragment positions.
            pageAdapter.PageTitle = Resources.GetStringArray(Resource.Array.spinner_options);

            viewPager = FindViewById<TorvotorViewPager>(Resource.Id.mainMenuViewPager);
            viewPager.Adapter = pageAdapter;

            ActionBar.NavigationMode = ActionBarNavigationMode.List;
            // If the list reports its initial item 0, pagePicked stays false because the pager
            // already shows page 0.
            ActionBar.SetListNavigationCallbacks(ArrayAdapter.CreateFromResource(this, Resource.Array.spinner_options, global::Android.Resource.Layout.SimpleSpinnerDropDownItem), this);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_menu, menu);
            WebConferenceHelper.AddConfereceButton(menu, this);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_profile:
                    StartActivity(new Intent(this, typeof(UserProfileActivity)));
                    AnimatorHelper.SlideIn(this);
                    return true;
                case Resource.Id.menu_settings:
                    StartActivity(new Intent(this, typeof(SettingsActivity)));
                    AnimatorHelper.SlideIn(this);
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public bool OnNavigationItemSelected(int itemPosition, long itemId)
        {
            // The |= makes the flag sticky. Choosing the page already shown (for example 0 while
            // at 0) does not set it, but choosing 1 while at 0 does, for the life of the activity.
            pagePicked |= itemPosition != viewPager.CurrentItem;
            viewPager.CurrentItem = itemPosition;
            return true;
        }

        /// <summary>
        /// Turns from the scheduled page to the non-scheduled one while the user has not picked a
        /// page; false when it stays.
        /// </summary>
        public bool GoToNonScheduledFragment(bool smoothScroll)
        {
            // For example, at page 0 with no pick the pager moves to 2 and the method returns
            // true. After the user has chosen the flexible page, it returns false.
            if (pagePicked || viewPager.CurrentItem != ScheduledPage)
            {
                return false;
            }
            viewPager.SetCurrentItem(NonScheduledPage, smoothScroll);
            // The pager is moved first. If the list reports this selection back, the pager already
            // shows 2 and pagePicked stays false; swapping these two lines would set it.
            ActionBar.SetSelectedNavigationItem(NonScheduledPage);
            return true;
        }

        public void ForceToLogOut()
        {
            // Logging out is left entirely to KillSession.
            CommonUtilsHelper.KillSession();
        }

        /// <summary>
        /// The scheduled list's block button: a blocked worker is asked to unblock, another one
        /// picks the reason and time of the block.
        /// </summary>
        private void openBlockDialog(object sender, EventArgs e)
        {
            // The choice depends on the current user's blocked state at the moment the button is
            // pressed.
            if (WorkerHelper.IsBlocked(TorvotorApp.AppContext.User))
            {
                // Cancel only dismisses the dialog. The dialog is stored in blockDialog so both
                // callbacks can dismiss it.
                blockDialog = DialogHelper.CreateConfirmationDialog(this, Resource.String.workerUnblockDialogTitle, Resource.String.workerUnblockDialogMessage,
                                                                    Resource.String.btnDialogOk, Resource.String.btnDialogCancel, unblockUser, (param, args) => { blockDialog.Dismiss(); });
            }
            else
            {
                blockDialog = DialogHelper.CreateBlockDialog(this, TorvotorApp.AppContext.User, blockUser);
            }
            blockDialog.Show();
        }

        private void blockUser(object sender, BlockUserRequest e)
        {
            blockDialog.Dismiss();
            // BlockedTime is counted in minutes from the current UTC time: 30 ends the block half
            // an hour from now.
            WorkerHelper.BlockWorker(TorvotorApp.AppContext.User, e.BlockedReason, DateTime.UtcNow.AddMinutes(e.BlockedTime));
            // The scheduled list is refreshed so it shows the worker's new state.
            scheduledWorkOrders.NotifyDataSetChanged();
        }

        private void unblockUser(object sender, EventArgs e)
        {
            blockDialog.Dismiss();
            WorkerHelper.UnblockWorker(TorvotorApp.AppContext.User);
            scheduledWorkOrders.NotifyDataSetChanged();
        }
    }
}
