/*
 * A list view that handles its own scroll events and asks an attached listener for more rows when
 * the last row shows, then asks no more until the row count grows.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Torvotor.App.Android.Controls;
using System;

namespace Torvotor.App.Android.Controls
{
    public class EndlessListView : ListView, AbsListView.IOnScrollListener
    {
        public IEndlessListener EndlessListener { get; set; }

        private Boolean isLoading;
        private int previousTotal;

        public EndlessListView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            // Every constructor registers the view as its own scroll listener.
            initControl();
        }

        public EndlessListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            initControl();
        }

        public EndlessListView(Context context)
            : base(context)
        {
            initControl();
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            // With no adapter or an empty one, nothing is requested, so an empty list never
            // triggers the first load.
            if (this.Adapter == null)
            {
                return;
            }

            if (this.Adapter.Count == 0)
            {
                return;
            }


            // A load counts as finished only once the total grows past the total it was asked
            // at; scrolls before that request nothing more.
            if (isLoading)
            {
                if (totalItemCount > previousTotal)
                {
                    isLoading = false;
                    previousTotal = totalItemCount;
                }
            }


            int visibleThreshold = 0;
            // With the threshold at zero, a load starts when the last row is visible: first 10,
            // visible 5, total 15 gives 15 >= 15.
            if (visibleItemCount + firstVisibleItem >= totalItemCount - visibleThreshold && !isLoading)
            {
                isLoading = true;
                previousTotal = totalItemCount;
                // The listener is called without a null check, so it must be set before the list
                // has rows.
                EndlessListener.LoadData();
            }
        }

        public void OnScrollStateChanged(AbsListView view, global::Android.Widget.ScrollState scrollState)
        {
        }

        private void initControl()
        {
            this.SetOnScrollListener(this);
        }
    }
}
