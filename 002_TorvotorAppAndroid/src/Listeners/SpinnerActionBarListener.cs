/*
 * Navigation listener for an action-bar spinner: it loads the spinner_options string array when
 * constructed and answers every selection with true, marking it handled without acting on it.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Android.Runtime;
using Android.Views.InputMethods;
using Torvotor.Common.Logging;
using Torvotor.Core.Service.Impl;
using Android.Content;
using Android.Preferences;

namespace Torvotor.App.Android.Listeners
{
    public class SpinnerActionBarListener : Java.Lang.Object, ActionBar.IOnNavigationListener
    {
        /// <summary>
        /// Runs at construction through the application context, so no activity is needed.
        /// </summary>
        string[] strings = global::Android.App.Application.Context.Resources.GetStringArray(Resource.Array.spinner_options);

        public bool OnNavigationItemSelected(int itemPosition, long itemId)
        {
            return true;
        }
    }
}
