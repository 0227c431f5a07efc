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

    public enum GravityFlags { Start = 8388611, End = 8388613 }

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

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { Attributes = attrs; if (attrs != null) ApplyAttributes(attrs); }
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
        public float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        /// <summary>
        /// Position and size are always 0 in this stub, unlike Android, where they hold the values
        /// of the last layout pass.
        /// </summary>
        public int Right => 0; public int Bottom => 0; public int Width => 0; public int Height => 0;
        public int PaddingLeft => 0; public int PaddingTop => 0; public int PaddingRight => 0; public int PaddingBottom => 0;
        /// <summary>
        /// Does nothing in this stub, unlike Android, where it sets the view's background to that
        /// color.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        /// <summary>
        /// Does nothing here, unlike Android, where it schedules a redraw of the view.
        /// </summary>
        public virtual void Invalidate() { }

        /// <summary>Shown: this and every parent visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent is not View p || p.IsShown);

        // ---- clicks

        EventHandler _click;

        public event EventHandler Click { add { _click += value; Clickable = true; } remove { _click -= value; } }
        public virtual bool HasOnClickListeners => _click != null;

        /// <summary>Call the click handlers, as a tap does; true when one was called.</summary>
        public virtual bool PerformClick()
        {
            bool handled = _click != null;
            _click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        // ---- look-ups

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;
        /// <summary>
        /// An id of -1 here matches any view whose Id is still the default -1, unlike Android,
        /// whose findViewById returns null for NO_ID (-1).
        /// </summary>
        protected internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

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
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IReadOnlyList<View> Children => _children;
        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }
        public virtual void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, index); }
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // An index past the end appends here, unlike Android, which throws
            // IndexOutOfBoundsException; a negative index appends in both.
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
            child.LayoutParameters ??= GenerateDefaultLayoutParams();
        }

        /// <summary>
        /// Gives match_parent width and wrap_content height with margins, unlike Android's
        /// ViewGroup, whose default is plain wrap_content for both.
        /// </summary>
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        public virtual void RemoveView(View view)
        {
            if (view != null && _children.Remove(view)) view.Parent = null;
        }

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
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    /// <summary>
    /// A view's animator: the stand-in does not animate; the end values are applied, and the listener told,
    /// on the next turn of the main loop. Cancel drops what was not applied yet.
    /// </summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        float? _alpha;
        Android.Animation.Animator.IAnimatorListener _listener;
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
                _alpha = null;
                var listener = _listener;
                var animation = new Android.Animation.Animator();
                listener?.OnAnimationStart(animation);
                listener?.OnAnimationEnd(animation);
            });
            return this;
        }

        public ViewPropertyAnimator Alpha(float value) { _alpha = value; return Schedule(); }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener) { _listener = listener; return this; }
        public void Cancel() { _generation++; _alpha = null; }
    }

    // ---- menus

    public interface IMenu : Java.Lang.IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface IMenuItem : Java.Lang.IJavaObject
    {
        int ItemId { get; }
        string Title { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetTitle(string title);
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> _items = new List<MenuItem>();
        public IReadOnlyList<IMenuItem> Items => _items;
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId) { Title = title };
            _items.Add(item);
            return item;
        }
        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => _items[index];
        public int Size() => _items.Count;
        public void Clear() => _items.Clear();
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId) { ItemId = itemId; }
        public int ItemId { get; }
        public string Title { get; set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
    }

    /// <summary>Reads menu/*.xml: each &lt;item&gt; (id, title, visible, enabled, checked) into the menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            int order = menu.Size();
            // Items of nested submenus are added flat to this menu, unlike Android's inflater,
            // which builds a submenu for them; every item gets group 0 here.
            foreach (var e in AppResources.GetXml(menuRes).Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = XmlAttributeSet.From(e);
                var item = menu.Add(0, a["id"] != null ? AppResources.ResolveId(a["id"]) : 0, order++, AppResources.ResolveText(a["title"]));
                if (a["visible"] == "false") item.SetVisible(false);
                if (a["enabled"] == "false") item.SetEnabled(false);
            }
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
    }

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

namespace Android.Views.InputMethods
{
    /// <summary>Kept so the app's `using Android.Views.InputMethods;` resolves; the app calls none of it.</summary>
    public class InputMethodManager : Java.Lang.Object { }
}
