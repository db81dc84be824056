/*
 * Allows pull-to-refresh only while the list is scrolled fully to the top. That means the first
 * item is visible and its top edge is not above the list. For example, if the first row has
 * scrolled up so that Top is -12, refresh is turned off. The position is measured on the
 * ExpandableListView given to the constructor, not on the view passed to OnScroll.
 */
using System;
using Android.Widget;
using Android.Support.V4.Widget;

namespace Torvotor.App.Android.Controls
{
    public class ScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
    {
        private ExpandableListView listView;
        private SwipeRefreshLayout swipeLayout;

        public ScrollListener (SwipeRefreshLayout swipeLayout, ExpandableListView listView) : base ()
        {
            this.swipeLayout = swipeLayout;
            this.listView = listView;
        }

        public void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            int topRowVerticalPosition  = (listView == null || listView.ChildCount == 0) ?
                0 : listView.GetChildAt(0).Top;

            swipeLayout.Enabled = (firstVisibleItem == 0 && topRowVerticalPosition >= 0);
        }

        public void OnScrollStateChanged (AbsListView view, ScrollState scrollState)
        {
            
        }

    }
}
