// Stand-in for the Android support libraries v7 (AppCompatActivity, ActionBar, ActionBarDrawerToggle,
// AlertDialog, Toolbar, RecyclerView, AppCompat widgets), v4 widgets (DrawerLayout, SwipeRefreshLayout,
// NestedScrollView, GravityCompat) and design (Snackbar, NavigationView, layouts): state only, no drawing.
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
        protected AppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>The action bar: the toolbar given to SetSupportActionBar, else a plain one.</summary>
        public ActionBar SupportActionBar => _actionBar ??= new ActionBar(this, null);
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { _actionBar = new ActionBar(this, toolbar); }
        internal override void OnTitleChanged(string title) { if (_actionBar != null) _actionBar.Title = title; }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Android.App.Activity _activity;
        string _title;
        internal ActionBar(Android.App.Activity activity, Android.Support.V7.Widget.Toolbar toolbar) { _activity = activity; Toolbar = toolbar; }
        internal Android.Support.V7.Widget.Toolbar Toolbar { get; }
        public string Title { get => _title ?? _activity.Title; set { _title = value; if (Toolbar != null) Toolbar.Title = value; } }
        public string Subtitle { get; set; }
        public bool IsShowing { get; private set; } = true;
        /// <summary>The home/up button shows (an `option home` in the console).</summary>
        public bool HomeAsUp { get; private set; }
        public void SetTitle(int resId) => Title = AppResources.GetString(resId);
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
    }

    /// <summary>Ties the action bar's home button to a drawer: `option home` opens or closes it.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout _drawer;
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        { _drawer = drawerLayout; (activity as AppCompatActivity)?.SupportActionBar.SetDisplayHomeAsUpEnabled(true); }
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : this(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes) { }
        public bool DrawerIndicatorEnabled { get; set; } = true;
        public void SyncState() { }
        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item?.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
            if (_drawer.IsDrawerOpen((int)GravityFlags.Start)) _drawer.CloseDrawer((int)GravityFlags.Start); else _drawer.OpenDrawer((int)GravityFlags.Start);
            return true;
        }
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }

    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog() { }
        public AppCompatDialog(Context context) { }
    }

    public class AlertDialog : AppCompatDialog
    {
        public AlertDialog() { }
        public AlertDialog(Context context) { }
        public class Builder : AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int themeResId) : base(context) { }
        }
    }

    public class NotificationCompat : Android.Support.V4.App.NotificationCompat { }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected override void ApplyAttributes(IAttributeSet attrs) { base.ApplyAttributes(attrs); Title = AppResources.ResolveText(attrs.GetAttributeValue(null, "title")); }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public void SetTitle(int resId) => Title = AppResources.GetString(resId);
        public void SetNavigationIcon(int resId) { }
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public void PerformNavigationClick() => NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));
        public class NavigationClickEventArgs : EventArgs { public NavigationClickEventArgs(View view) { View = view; } public View View { get; } }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatTextView : TextView { public AppCompatTextView(Context c) : base(c) { } public AppCompatTextView(Context c, IAttributeSet a) : base(c, a) { } }
    public class AppCompatEditText : EditText { public AppCompatEditText(Context c) : base(c) { } public AppCompatEditText(Context c, IAttributeSet a) : base(c, a) { } }
    public class AppCompatButton : Button { public AppCompatButton(Context c) : base(c) { } public AppCompatButton(Context c, IAttributeSet a) : base(c, a) { } }
    public class AppCompatCheckBox : CheckBox { public AppCompatCheckBox(Context c) : base(c) { } public AppCompatCheckBox(Context c, IAttributeSet a) : base(c, a) { } }
    public class AppCompatImageView : ImageView { public AppCompatImageView(Context c) : base(c) { } public AppCompatImageView(Context c, IAttributeSet a) : base(c, a) { } }
    public class AppCompatImageButton : ImageButton { public AppCompatImageButton(Context c) : base(c) { } public AppCompatImageButton(Context c, IAttributeSet a) : base(c, a) { } }
    public class SwitchCompat : CompoundButton { public SwitchCompat(Context c) : base(c) { } public SwitchCompat(Context c, IAttributeSet a) : base(c, a) { } }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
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

        public LayoutManager GetLayoutManager() => _layoutManager;
        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;
        LayoutManager _layoutManager;
        public bool HasFixedSize { get; set; }
        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public Adapter GetAdapter() => _adapter;
        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.UnregisterAdapterDataObserver(_observer);
            _adapter = adapter;
            _adapter?.RegisterAdapterDataObserver(_observer);
            RequestRows();
        }
        public virtual void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews) => SetAdapter(adapter);
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public void RemoveItemDecoration(ItemDecoration decor) => _decorations.Remove(decor);
        public int GetChildAdapterPosition(View child) => _holders.FindIndex(h => h.ItemView == child);
        public int GetChildLayoutPosition(View child) => GetChildAdapterPosition(child);
        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) { }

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
            public virtual long GetItemId(int position) => -1;
            public virtual bool HasStableIds { get; set; }
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public void RegisterAdapterDataObserver(AdapterDataObserver observer) { if (!_observers.Contains(observer)) _observers.Add(observer); }
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);
            void Each(Action<AdapterDataObserver> a) { foreach (var o in _observers.ToList()) a(o); }
            public void NotifyDataSetChanged() => Each(o => o.OnChanged());
            public void NotifyItemChanged(int position) => Each(o => o.OnItemRangeChanged(position, 1));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(o => o.OnItemRangeChanged(positionStart, itemCount));
            public void NotifyItemInserted(int position) => Each(o => o.OnItemRangeInserted(position, 1));
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));
            public void NotifyItemRemoved(int position) => Each(o => o.OnItemRangeRemoved(position, 1));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));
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
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
            public long ItemId => Position;
            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        public class State : Java.Lang.Object { }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDraw(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) { }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
        public int Orientation { get; set; } = Vertical;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0, Vertical = 1;
        public DividerItemDecoration(Context context, int orientation) { }
    }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int Start = (int)Android.Views.GravityFlags.Start;
        public const int End = (int)Android.Views.GravityFlags.End;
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
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1, LockModeLockedOpen = 2;
        readonly HashSet<View> _open = new HashSet<View>();
        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;
        public class DrawerOpenedEventArgs : EventArgs { public DrawerOpenedEventArgs(View v) { DrawerView = v; } public View DrawerView { get; } }
        public class DrawerClosedEventArgs : EventArgs { public DrawerClosedEventArgs(View v) { DrawerView = v; } public View DrawerView { get; } }

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);
        public void RemoveDrawerListener(IDrawerListener listener) => _listeners.Remove(listener);
        public void SetDrawerListener(IDrawerListener listener) { _listeners.Clear(); if (listener != null) _listeners.Add(listener); }
        public void SetDrawerLockMode(int lockMode) { }
        public void SetDrawerShadow(int resId, int gravity) { }

        /// <summary>The gravity a child is a drawer for (0: not a drawer).</summary>
        public static int DrawerGravity(View child)
        {
            var g = child.Attributes?.GetAttributeValue(null, "layout_gravity");
            if (g == null && child.LayoutParameters is FrameLayout.LayoutParams lp) g = lp.Gravity == 0 ? null : lp.Gravity.ToString();
            if (g == null) return 0;
            g = g.ToLowerInvariant();
            if (g.Contains("start") || g.Contains("left")) return (int)GravityFlags.Start;
            if (g.Contains("end") || g.Contains("right")) return (int)GravityFlags.End;
            return 0;
        }

        public IEnumerable<View> Drawers => Children.Where(c => DrawerGravity(c) != 0);
        View Find(int gravity) => Drawers.FirstOrDefault(c => DrawerGravity(c) == Norm(gravity));
        static int Norm(int gravity) => (gravity & 0x7) == 5 ? (int)GravityFlags.End : (int)GravityFlags.Start;

        public bool IsDrawerOpen(int drawerGravity) => Find(drawerGravity) is View v && _open.Contains(v);
        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);
        public bool IsDrawerVisible(int drawerGravity) => IsDrawerOpen(drawerGravity);
        public void OpenDrawer(int gravity) => OpenDrawer(Find(gravity));
        public void OpenDrawer(int gravity, bool animate) => OpenDrawer(gravity);
        public void OpenDrawer(View drawer)
        {
            if (drawer == null || !_open.Add(drawer)) return;
            foreach (var l in _listeners.ToList()) l.OnDrawerOpened(drawer);
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
        }
        public void CloseDrawer(int gravity) => CloseDrawer(Find(gravity));
        public void CloseDrawer(int gravity, bool animate) => CloseDrawer(gravity);
        public void CloseDrawer(View drawer)
        {
            if (drawer == null || !_open.Remove(drawer)) return;
            foreach (var l in _listeners.ToList()) l.OnDrawerClosed(drawer);
            DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
        }
        public void CloseDrawers() { foreach (var d in _open.ToList()) CloseDrawer(d); }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        /// <summary>The pull-to-refresh gesture.</summary>
        public void PerformRefresh() { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
        public void SetColorSchemeResources(params int[] colorResIds) { }
    }

    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>A snackbar: Show() records its text on the device for the screen print.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        readonly TextView _text, _action;
        Snackbar(View parent, string text, int duration)
        {
            var context = parent?.Context;
            View = new SnackbarLayout(context);
            int textId = AppResources.GetId("id", "snackbar_text"), actionId = AppResources.GetId("id", "snackbar_action");
            _text = new TextView(context) { Id = textId != 0 ? textId : Android.Resource.Id.Message, Text = text };
            _action = new Button(context) { Id = actionId != 0 ? actionId : Android.Resource.Id.Button1, Visibility = ViewStates.Gone };
            ((ViewGroup)View).AddView(_text);
            ((ViewGroup)View).AddView(_action);
            Duration = duration;
        }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text, duration);
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view, AppResources.GetString(resId), duration);
        public static Snackbar Make(View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text?.ToString(), duration);

        public View View { get; }
        public int Duration { get; set; }
        public string Text => _text.Text;
        public Snackbar SetDuration(int duration) { Duration = duration; return this; }
        public Snackbar SetText(string message) { _text.Text = message; return this; }
        public Snackbar SetText(int resId) { _text.Text = AppResources.GetString(resId); return this; }
        public Snackbar SetAction(string text, Action<View> clickHandler) { _action.Text = text; _action.Visibility = ViewStates.Visible; _action.Click += (s, e) => clickHandler(_action); return this; }
        public Snackbar SetAction(int resId, Action<View> clickHandler) => SetAction(AppResources.GetString(resId), clickHandler);
        public Snackbar SetAction(string text, View.IOnClickListener listener) { _action.Text = text; _action.Visibility = ViewStates.Visible; _action.SetOnClickListener(listener); return this; }
        public Snackbar SetActionTextColor(Android.Graphics.Color color) { _action.SetTextColor(color); return this; }
        public void Show() => AndroidDevice.AddSnackbar(_action.Visibility == ViewStates.Visible ? $"{_text.Text} [{_action.Text}]" : _text.Text);
        public void Dismiss() { }
        public bool IsShown => false;

        public class SnackbarLayout : LinearLayout
        {
            public SnackbarLayout(Context context) : base(context) { }
            public SnackbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        }
    }

    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected override void ApplyAttributes(IAttributeSet attrs) { base.ApplyAttributes(attrs); Hint = AppResources.ResolveText(attrs.GetAttributeValue(null, "hint")); }
        public string Hint { get; set; }
        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IMenu Menu { get; } = new Menu();
    }
}
