// Stand-in for the Android support libraries v7 (AppCompatActivity, ActionBar,
// AlertDialog, RecyclerView, AppCompatSpinner), v4 DrawerLayout and SwipeRefreshLayout, and design Snackbar: state
// only, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Stubs.Android;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar;
        public AppCompatActivity() { }

        public ActionBar SupportActionBar => _actionBar ??= new ActionBar(this);
        internal override void OnTitleChanged(string title) { if (_actionBar != null) _actionBar.Title = title; }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Android.App.Activity _activity;
        string _title;
        internal ActionBar(Android.App.Activity activity) { _activity = activity; }
        public string Title { get => _title ?? _activity.Title; set => _title = value; }
    }

    public class AlertDialog : Android.App.Dialog
    {
        public class Builder : AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
        }
    }

    public class NotificationCompat : Android.Support.V4.App.NotificationCompat { }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>
    /// A recycler view. Rows are children of the view: whenever the adapter is set or notifies a change, the
    /// view (on the next turn of the main loop) drops its rows and makes one per item through the adapter's
    /// OnCreateViewHolder + OnBindViewHolder — adapters do not add rows. `item id n` (PerformItemClick)
    /// performs a click on row n's ItemView.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        readonly Observer _observer;
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        bool _layoutPending;

        public RecyclerView(Context context) : base(context) { _observer = new Observer(this); }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { _observer = new Observer(this); }
        protected RecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;
        LayoutManager _layoutManager;
        public Adapter GetAdapter() => _adapter;
        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.UnregisterAdapterDataObserver(_observer);
            _adapter = adapter;
            _adapter?.RegisterAdapterDataObserver(_observer);
            RequestRows();
        }
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public int GetChildAdapterPosition(View child) => _holders.FindIndex(h => h.ItemView == child);

        /// <summary>Rebuild the rows on the next turn of the main loop (coalesced).</summary>
        public void RequestRows()
        {
            if (_layoutPending) return;
            _layoutPending = true;
            MainThread.Post(() => { _layoutPending = false; LayoutRows(); });
        }

        /// <summary>Drop the rows and make them again from the adapter, now.</summary>
        public virtual void LayoutRows()
        {
            RemoveAllViews();
            _holders.Clear();
            int count = _adapter?.ItemCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.Position = i;
                _adapter.OnBindViewHolder(holder, i);
                _holders.Add(holder);
                holder.ItemView.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                if (holder.ItemView.Parent is ViewGroup old) old.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
        }

        /// <summary>The console's `item`: a tap on row `position` (its ItemView's click handlers).</summary>
        public virtual void PerformItemClick(int position)
        {
            if (position < 0 || position >= _holders.Count) throw new ArgumentOutOfRangeException(nameof(position), $"no row {position} (rows: {_holders.Count})");
            _holders[position].ItemView.PerformClick();
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public void RegisterAdapterDataObserver(AdapterDataObserver observer) { if (!_observers.Contains(observer)) _observers.Add(observer); }
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);
            void Each(Action<AdapterDataObserver> a) { foreach (var o in _observers.ToList()) a(o); }
            public void NotifyDataSetChanged() => Each(o => o.OnChanged());
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) { }
        }

        sealed class Observer : AdapterDataObserver
        {
            readonly RecyclerView _view;
            public Observer(RecyclerView view) { _view = view; }
            public override void OnChanged() => _view.RequestRows();
            public override void OnItemRangeChanged(int s, int c) => _view.RequestRows();
            public override void OnItemRangeInserted(int s, int c) => _view.RequestRows();
            public override void OnItemRangeRemoved(int s, int c) => _view.RequestRows();
            public override void OnItemRangeMoved(int f, int t, int c) => _view.RequestRows();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            protected ViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
            public View ItemView { get; protected set; }
            internal int Position { get; set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        public class State : Java.Lang.Object { }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDrawOver(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>
    /// A drawer layout: the first child is the content, a child with layout_gravity start/left/end/right is a
    /// drawer. Drawers start closed; the console prints whether each is open.
    /// </summary>
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> _open = new HashSet<View>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The gravity a child is a drawer for (0: not a drawer).</summary>
        public static int DrawerGravity(View child)
        {
            var g = child.Attributes?.GetAttributeValue(null, "layout_gravity")?.ToLowerInvariant();
            if (g == null) return 0;
            if (g.Contains("start") || g.Contains("left")) return (int)GravityFlags.Start;
            if (g.Contains("end") || g.Contains("right")) return (int)GravityFlags.End;
            return 0;
        }

        public IEnumerable<View> Drawers => Children.Where(c => DrawerGravity(c) != 0);

        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);
        public void CloseDrawers() => _open.Clear();
    }

    /// <summary>A swipe-to-refresh layout: a pull (the console's `pull`) shows it refreshing and raises Refresh;
    /// it refreshes until Refreshing is set back to false.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>A swipe down: starts a refresh unless one is showing.</summary>
        public void Pull()
        {
            if (Refreshing) return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>A snackbar: Show() records its text on the device for the screen print.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthShort = -1, LengthLong = 0;
        readonly TextView _text;
        string _action;

        Snackbar(View parent, string text)
        {
            var layout = new LinearLayout(parent?.Context);
            int textId = AppResources.GetId("id", "snackbar_text");
            _text = new TextView(parent?.Context) { Id = textId != 0 ? textId : Android.Resource.Id.Message, Text = text };
            layout.AddView(_text);
            View = layout;
        }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text);
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, AppResources.GetString(resId));

        /// <summary>The snackbar's own view (a layout holding its text view).</summary>
        public View View { get; }
        public Snackbar SetAction(string text, Action<View> clickHandler) { _action = text; return this; }
        public void Show() => AndroidDevice.AddSnackbar(_action != null ? $"{_text.Text} [{_action}]" : _text.Text);
    }
}
