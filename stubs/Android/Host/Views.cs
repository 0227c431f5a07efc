// Stand-in for Android.Views (View, ViewGroup, menus, animator), Android.Animation and
// Android.Views.InputMethods: a plain view tree without drawing; attributes come from the layout inflater.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Stubs.Android;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613, FillVertical = 112, FillHorizontal = 7 }

    public interface IViewParent : Java.Lang.IJavaObject
    {
        IViewParent Parent { get; }
    }

    /// <summary>
    /// A view. Its constructor (Context, IAttributeSet) reads the common attributes (id, visibility, enabled,
    /// tag) and keeps the whole set in `Attributes` for the binding engine.
    /// </summary>
    public class View : Java.Lang.Object
    {
        ViewStates _visibility;
        ViewPropertyAnimator _animator;
        Dictionary<int, Java.Lang.Object> _keyedTags;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { Attributes = attrs; if (attrs != null) ApplyAttributes(attrs); }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>The layout attributes this view was inflated with (null for views made in code).</summary>
        public IAttributeSet Attributes { get; set; }

        /// <summary>Reads the attributes this class understands; subclasses add theirs and call base.</summary>
        protected virtual void ApplyAttributes(IAttributeSet attrs)
        {
            var id = attrs.GetAttributeValue(null, "id");
            if (id != null) Id = AppResources.ResolveId(id);
            switch (attrs.GetAttributeValue(null, "visibility"))
            {
                case "gone": _visibility = ViewStates.Gone; break;
                case "invisible": _visibility = ViewStates.Invisible; break;
            }
            if (attrs.GetAttributeValue(null, "enabled") == "false") Enabled = false;
            var tag = attrs.GetAttributeValue(null, "tag");
            if (tag != null) Tag = AppResources.ResolveText(tag);
        }

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;
        public virtual int Id { get; set; } = -1;
        public virtual ViewStates Visibility { get => _visibility; set => _visibility = value; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Selected { get; set; }
        public bool Activated { get; set; }
        public float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public Java.Lang.Object GetTag(int key) => _keyedTags != null && _keyedTags.TryGetValue(key, out var t) ? t : null;
        public void SetTag(int key, Java.Lang.Object tag) => (_keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }
        public int Left => 0; public int Top => 0; public int Right => 0; public int Bottom => 0;
        public int Width => 0; public int Height => 0; public int MeasuredWidth => 0; public int MeasuredHeight => 0;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = new Android.Graphics.Drawables.ResourceDrawable(resid);
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) => Background = d;
        public Android.OS.IBinder WindowToken { get; } = new Android.OS.Binder();
        public Android.OS.Handler Handler { get; } = new Android.OS.Handler();
        public bool HasFocus { get; private set; }
        public bool IsFocused => HasFocus;
        public bool RequestFocus() { HasFocus = true; return true; }
        public void ClearFocus() => HasFocus = false;
        public virtual void Invalidate() { }
        public virtual void RequestLayout() { }
        public bool Post(Action action) { MainThread.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { MainThread.PostDelayed(action, delayMillis); return true; }

        /// <summary>Shown: this and every parent visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent is not View p || p.IsShown);

        // ---- clicks

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }
        IOnClickListener _clickListener;
        EventHandler _click;

        public event EventHandler Click { add { _click += value; Clickable = true; } remove { _click -= value; } }
        public event EventHandler<LongClickEventArgs> LongClick;
        public void SetOnClickListener(IOnClickListener l) { _clickListener = l; Clickable = true; }
        public virtual bool HasOnClickListeners => _click != null || _clickListener != null;

        /// <summary>Call the click handlers, as a tap does; true when one was called.</summary>
        public virtual bool PerformClick()
        {
            bool handled = _click != null || _clickListener != null;
            _click?.Invoke(this, EventArgs.Empty);
            _clickListener?.OnClick(this);
            return handled;
        }

        public bool CallOnClick() => PerformClick();
        public bool PerformLongClick() { var e = new LongClickEventArgs(true); LongClick?.Invoke(this, e); return e.Handled; }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

#pragma warning disable 67
        public event EventHandler<FocusChangeEventArgs> FocusChange;
#pragma warning restore 67
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        // ---- look-ups

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;
        protected internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
        public View FindViewWithTag(Java.Lang.Object tag) => Descendants().FirstOrDefault(v => Equals(v.Tag, tag));

        /// <summary>This view and all below it, depth first.</summary>
        public IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup g)
                foreach (var c in g.Children.ToList())
                    foreach (var d in c.Descendants()) yield return d;
        }

        public ViewPropertyAnimator Animate() => _animator ??= new ViewPropertyAnimator(this);

        public override string ToString() => $"{GetType().Name}({AppResources.GetName(Id) ?? Id.ToString()})";
    }

    /// <summary>A view holding child views.</summary>
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IReadOnlyList<View> Children => _children;
        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }
        public virtual void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, index); }
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
            child.LayoutParameters ??= GenerateDefaultLayoutParams();
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        public virtual void RemoveView(View view)
        {
            if (view != null && _children.Remove(view)) view.Parent = null;
        }

        public virtual void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public virtual void RemoveAllViews()
        {
            foreach (var c in _children) c.Parent = null;
            _children.Clear();
        }

        protected internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in _children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    /// <summary>
    /// A view's animator: the stand-in does not animate; the end values are applied, and the listener told,
    /// on the next turn of the main loop. Cancel drops what was not applied yet.
    /// </summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        float? _alpha, _translationY, _translationX;
        Android.Animation.Animator.IAnimatorListener _listener;
        Action _withEnd;
        int _generation;

        internal ViewPropertyAnimator(View view) { _view = view; }

        ViewPropertyAnimator Schedule()
        {
            int gen = ++_generation;
            MainThread.Post(() =>
            {
                if (gen != _generation) return;
                _generation++;
                if (_alpha.HasValue) _view.Alpha = _alpha.Value;
                if (_translationY.HasValue) _view.TranslationY = _translationY.Value;
                if (_translationX.HasValue) _view.TranslationX = _translationX.Value;
                _alpha = _translationX = _translationY = null;
                var listener = _listener; var end = _withEnd; _withEnd = null;
                var animation = new Android.Animation.Animator();
                listener?.OnAnimationStart(animation);
                listener?.OnAnimationEnd(animation);
                end?.Invoke();
            });
            return this;
        }

        public ViewPropertyAnimator Alpha(float value) { _alpha = value; return Schedule(); }
        public ViewPropertyAnimator TranslationY(float value) { _translationY = value; return Schedule(); }
        public ViewPropertyAnimator TranslationX(float value) { _translationX = value; return Schedule(); }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetStartDelay(long delay) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener) { _listener = listener; return this; }
        public ViewPropertyAnimator WithEndAction(Action action) { _withEnd = action; return Schedule(); }
        public void Start() => Schedule();
        public void Cancel() { _generation++; _alpha = _translationX = _translationY = null; }
    }

    // ---- menus

    public interface IMenu : Java.Lang.IJavaObject
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
        void RemoveItem(int id);
        bool HasVisibleItems { get; }
    }

    public interface IMenuItem : Java.Lang.IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string Title { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(int iconRes);
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    [Flags]
    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    public class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> _items = new List<MenuItem>();
        public IReadOnlyList<IMenuItem> Items => _items;
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, groupId, order) { Title = title };
            _items.Add(item);
            return item;
        }
        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => _items[index];
        public int Size() => _items.Count;
        public void Clear() => _items.Clear();
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);
        public bool HasVisibleItems => _items.Any(i => i.IsVisible);
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, int groupId = 0, int order = 0) { ItemId = itemId; GroupId = groupId; Order = order; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string Title { get; set; }
        public int IconRes { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(int title) { Title = AppResources.GetString(title); return this; }
        public IMenuItem SetIcon(int iconRes) { IconRes = iconRes; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) { }
    }

    /// <summary>Reads menu/*.xml: each &lt;item&gt; (id, title, visible, enabled, checked) into the menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            int order = menu.Size();
            foreach (var e in AppResources.GetXml(menuRes).Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = XmlAttributeSet.From(e);
                var item = menu.Add(0, a["id"] != null ? AppResources.ResolveId(a["id"]) : 0, order++, AppResources.ResolveText(a["title"]));
                if (a["visible"] == "false") item.SetVisible(false);
                if (a["enabled"] == "false") item.SetEnabled(false);
                if (a["checked"] == "true") item.SetChecked(true);
                if (a["icon"] != null) item.SetIcon(AppResources.ResolveId(a["icon"]));
            }
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
    }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192 }

    public class Window : Java.Lang.Object
    {
        internal Window(View decor) { DecorView = decor; }
        public View DecorView { get; }
        public void SetSoftInputMode(SoftInput mode) { }
        public void AddFlags(WindowManagerFlags flags) { }
        public void ClearFlags(WindowManagerFlags flags) { }
        public void SetStatusBarColor(Android.Graphics.Color color) { }
    }

    public class KeyEvent : Java.Lang.Object { }

    public enum Keycode { Back = 4, Enter = 66 }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }

    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum ImeAction { None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
}

namespace Android.Animation
{
    public class Animator : Java.Lang.Object
    {
        public interface IAnimatorListener
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationStart(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
        public virtual void OnAnimationCancel(Animator animation) { }
        public virtual void OnAnimationRepeat(Animator animation) { }
    }
}
