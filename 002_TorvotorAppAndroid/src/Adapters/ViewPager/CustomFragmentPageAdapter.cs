/*
 * Backs a view pager with an ordered list of fragments added one at a time. Each page title is
 * numbered and taken from a separately supplied title array. The page count follows the fragment
 * list, so PageTitle needs at least as many entries as there are fragments.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.App;
using Android.Runtime;
using Torvotor.Common.Logging;

namespace Torvotor.App.Android.Adapters.ViewPager
{
    public class CustomFragmentPageAdapter : FragmentPagerAdapter
    {
        private readonly List<Fragment> fragments;
        private string[] pageTitle;
        private Context context;

        /// <summary>
        /// The Xamarin runtime uses this constructor to wrap an existing Java object, and the
        /// fragment list is not created on this path.
        /// </summary>
        public CustomFragmentPageAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomFragmentPageAdapter(FragmentManager fm, Context context) : base(fm)
        {
            fragments = new List<Fragment>();
            this.context = context;
        }

        public void AddFragment(Fragment fragment)
        {
            Fragments.Add(fragment);
        }

        public override Fragment GetItem(int position)
        {
            return Fragments[position];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            try
            {
                var title = PageTitle[position];
                // Each title is prefixed with its one-based position, so position 0 with the title
                // "Info" gives "1. Info".
                var result = new Java.Lang.String(position + 1 + ". " + title);
                return result;
            }
            catch (Exception)
            {
                // A missing or too short title array ends up here, and the page then has no title.
                ApplicationLogging.LogError("CustomFragmentPageAdapter || Error getting title... ");
            }
            return null;
        }

        public override int Count { get { return Fragments.Count; } }

        public string[] PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; }
        }

        public List<Fragment> Fragments
        {
            get { return fragments; }
        }
    }
}
