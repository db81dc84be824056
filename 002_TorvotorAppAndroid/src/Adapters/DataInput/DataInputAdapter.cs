/*
 * List adapter that turns each work order task data entry into a typed input row and forwards
 * every row's ItemChanged to its own subscribers. The constructor picks the input class by data
 * type and applies any initial value by key. GetView delegates the row view to the input and
 * registers this adapter as the editor action listener of text fields. Pressing Next in a text
 * field finds the following row with an actionable view, wrapping to the first one, then scrolls
 * that row into view and focuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Torvotor.Core.DataAccess.Model;
using Object = Java.Lang.Object;

namespace Torvotor.App.Android.Adapters.DataInput {
    public class DataInputAdapter : BaseAdapter<IDataInput>, TextView.IOnEditorActionListener {

        /// <summary>
        /// Private backing event; subscribers attach through the public ItemChanged accessors.
        /// </summary>
        private event EventHandler itemChanged;

        /// <summary>
        /// Bound to the looper of the thread that creates the adapter and used only for the delayed
        /// focus request.
        /// </summary>
        private Handler handler = new Handler();
        private IList<IDataInput> items = new List<IDataInput>(); 
        /// <summary>
        /// Taken from the parent of the first GetView call, because the constructor does not
        /// receive the list.
        /// </summary>
        private ListView parentListView;

        public event EventHandler ItemChanged {
            add { itemChanged += value; }
            remove { itemChanged -= value; }
        }

        public DataInputAdapter(Context context, IList<WorkOrderTaskData> items, Dictionary<string, object> initialValues) {
            foreach (WorkOrderTaskData taskData in items) {

                IDataInput item = null;

                // Integers share the text input, and the two flags pick date only, time only, or
                // both. Task data of any other type gets no row, so row positions count only the
                // kept entries.
                switch (taskData.TaskDataType) {
                    case WorkOrderTaskDataType.String:
                    case WorkOrderTaskDataType.Integer:
                        item = new TextDataInput(context, taskData);
                        break;
                    case WorkOrderTaskDataType.Boolean:
                        item = new BooleanDataInput(context, taskData);
                        break;
                    case WorkOrderTaskDataType.Date:
                        item = new DateDataInput(context, taskData, true, false);
                        break;
                    case WorkOrderTaskDataType.Time:
                        item = new DateDataInput(context, taskData, false, true);
                        break;
                    case WorkOrderTaskDataType.Datetime:
                        item = new DateDataInput(context, taskData, true, true);
                        break;
                    case WorkOrderTaskDataType.Barcode:
                        item = new BarcodeDataInput(context, taskData);
                        break;
                    case WorkOrderTaskDataType.DataCollection:
                        item = new ListDataInput(context, taskData);
                        break;
                }

                if (item != null) {
                    // initialValues must not be null. Its keys are task data BizIds, and a
                    // matching value replaces the input's default.
                    if (initialValues.ContainsKey(taskData.BizId)) {
                        item.Value = initialValues[taskData.BizId];
                    }
                    // The row itself is passed on as sender, so a subscriber can tell which input
                    // changed.
                    item.ItemChanged += (sender, e) => {
                        if (itemChanged != null) {
                            itemChanged(sender, e);
                        }
                    };

                    this.items.Add(item);
                }
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {

            if (parentListView == null) {
                // Stays null if the parent is not a ListView, in which case OnEditorAction ends up
                // returning false.
                parentListView = parent as ListView;
            }

            View actionableView;
            View view = items[position].GetView(convertView, out actionableView);

            if (actionableView != null) {
                var editText = actionableView as EditText;
                if (editText != null) {
                    editText.SetOnEditorActionListener(this);
                    // Reuses this id as the key under which the row position is stored;
                    // OnEditorAction reads it back.
                    editText.SetTag(Resource.Id.dataInputBarcodeText, position);
                }
            }

            return view;
        }

        public override long GetItemId(int position) {
            return position;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override IDataInput this[int position]
        {
            get { return items[position]; }
        }

        public IList<IDataInput> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Only the Next action is handled. Returning false lets the default editor behavior run.
        /// </summary>
        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e) {
            if (actionId == ImeAction.Next) {
                try {
                    // Position saved for this field by GetView.
                    int currentItemPosition = (int) v.GetTag(Resource.Id.dataInputBarcodeText);
                    int nextItemPosition = GetNextActionableItemPosition(currentItemPosition);

                    SmoothScrollToPositionFromTopFix(parentListView, nextItemPosition);
                    
                    if (parentListView != null) {
                        parentListView.Post(() => {
                            // GetChildAt indexes only the visible children, so the list position
                            // is shifted by the first visible position. For example, position 12
                            // with row 10 first visible is child 2.
                            var childPosition = nextItemPosition - parentListView.FirstVisiblePosition;
                            var childView = parentListView.GetChildAt(childPosition);
                            if (childView != null) {
                                childView.RequestFocus();

                                // Focus is requested a second time 100 ms after the immediate
                                // request.
                                handler.PostDelayed(() => childView.RequestFocus(), 100);
                            }
                        });
                        return true;
                    }  
                }
                catch (Exception) {
                    return false;
                }
            }
            return false;
        }

        private int GetNextActionableItemPosition(int currentItemPosition) {
            // Ascending positions of rows with an actionable view. For positions 1, 3 and 4,
            // current 1 gives 3, current 3 gives 4, and current 4, the last, wraps to 1. Max
            // throws on an empty list, and OnEditorAction catches that.
            var actionableItemsPositions = Enumerable.OrderBy(Enumerable.Range(0, Items.Count).Where(i => Items[i].HasAnActionableView), i => i).ToList();
            if (currentItemPosition < actionableItemsPositions.Max()) {
                return actionableItemsPositions.First(position => position > currentItemPosition);
            }
            return actionableItemsPositions.First();
        }

        private void SmoothScrollToPositionFromTopFix(AbsListView view, int position) {
            // A target already on screen needs no scroll when its top is below the list's top edge
            // and the list cannot scroll further down.
            if (position >= view.FirstVisiblePosition  && position <= view.LastVisiblePosition)  {

                View child = view.GetChildAt(position - view.FirstVisiblePosition);
                // ak position je viditelna a ciastocne viditelna a current view nemoze scrollnut, riadime sa pred. nemusime scrollovat
                if (child.Top > 0.0 & !view.CanScrollVertically(1)) {
                    return;
                }
            }
            // scrolluj dole
            view.SetOnScrollListener(new OnScrollListener { ScrollStateChangedAction = (listView, scrollState) => {
                if (scrollState == ScrollState.Idle) {
                    listView.SetOnScrollListener(null);
                    view.Post(() => listView.SetSelection(position));
                }
            } });
            view.Post(() => view.SmoothScrollToPositionFromTop(position, 0));
        }

        /// <summary>
        /// Adapts two optional delegates to Android's scroll listener interface. It derives from
        /// Java.Lang.Object so it can be passed to Java.
        /// </summary>
        class OnScrollListener : Object, AbsListView.IOnScrollListener
        {
            public Action<AbsListView, int, int, int> ScrollAction { get; set; }
            public Action<AbsListView, ScrollState> ScrollStateChangedAction { get; set; }

            public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                if (ScrollAction != null)
                    ScrollAction(view, firstVisibleItem, visibleItemCount, totalItemCount);

            }

            public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
            {
                if (ScrollStateChangedAction != null)
                    ScrollStateChangedAction(view, scrollState);
            }
        }
    }
}
