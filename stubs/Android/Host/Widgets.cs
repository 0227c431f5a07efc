// Stand-in for Android.Widget (text fields, buttons, check boxes, images, layouts, adapter views, toasts),
// Android.Text (text watchers, editables) and Android.Graphics(.Drawables): state only, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Stubs.Android;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
        string _text = "";
        EditableImpl _editable;
        int _selStart, _selEnd;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            var text = attrs.GetAttributeValue(null, "text");
            if (text != null) _text = AppResources.ResolveText(text) ?? "";
            var hint = attrs.GetAttributeValue(null, "hint");
            if (hint != null) Hint = AppResources.ResolveText(hint);
            var color = attrs.GetAttributeValue(null, "textColor");
            if (color != null && color.StartsWith("#")) CurrentTextColor = AppResources.ParseColor(color);
            else if (color != null && AppResources.ResolveId(color) is int cid && cid != 0 && AppResources.GetTypeName(cid) == "color") CurrentTextColor = AppResources.GetColor(cid);
        }

        /// <summary>The text; setting it tells the watchers and the AfterTextChanged handlers.</summary>
        public virtual string Text { get => _text; set => ChangeText(0, _text.Length, value ?? ""); }
        public string Hint { get; set; }
        public string Error { get; set; }
        public int Length() => _text.Length;
        /// <summary>
        /// Starts as opaque black whatever the theme; on Android the default text colour comes from
        /// the theme.
        /// </summary>
        public int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);
        public void SetTextColor(Android.Graphics.Color color) => CurrentTextColor = color.ToArgb();

        /// <summary>The editable text (the watchers see this one).</summary>
        public IEditable EditableText => _editable ??= new EditableImpl(this);

        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        internal void ChangeText(int start, int end, string replacement)
        {
            int before = end - start, after = replacement.Length;
            var oldSeq = new Java.Lang.String(_text);
            foreach (var w in _watchers.ToList()) w.BeforeTextChanged(oldSeq, start, before, after);
            _text = _text.Substring(0, start) + replacement + _text.Substring(end);
            var newSeq = new Java.Lang.String(_text);
            foreach (var w in _watchers.ToList()) w.OnTextChanged(newSeq, start, before, after);
            foreach (var w in _watchers.ToList()) w.AfterTextChanged(EditableText);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            if (this is EditText) SetSelectionInternal(_text.Length, _text.Length);
        }

        internal void SetSelectionInternal(int start, int end)
        {
            start = Math.Clamp(start, 0, _text.Length); end = Math.Clamp(end, 0, _text.Length);
            if (start == _selStart && end == _selEnd) return;
            _selStart = start; _selEnd = end;
            OnSelectionChanged(start, end);
        }

        protected virtual void OnSelectionChanged(int selStart, int selEnd) { }

        sealed class EditableImpl : SpannableStringBuilder
        {
            readonly TextView _owner;
            public EditableImpl(TextView owner) { _owner = owner; }
            protected override string Current => _owner._text;
            protected override void Change(int start, int end, string replacement) => _owner.ChangeText(start, end, replacement);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SetSelection(int index) => SetSelectionInternal(index, index);
        public void SetSelection(int start, int stop) => SetSelectionInternal(start, stop);
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; }
        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            _checked = attrs.GetAttributeValue(null, "checked") == "true";
        }

        /// <summary>Checked; a change raises CheckedChange.</summary>
        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles, then calls the click handlers.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // This stub always returns true; Android's CompoundButton returns whether a click
            // listener handled the click.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CheckBox(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            var src = attrs.GetAttributeValue(null, "src") ?? attrs.GetAttributeValue(null, "srcCompat");
            // Only the resource id is recorded and Drawable stays null, whereas Android loads and
            // shows the drawable named by src.
            if (src != null) ImageResource = AppResources.ResolveId(src);
        }

        /// <summary>The drawable resource shown (0: none or not from a resource).</summary>
        public int ImageResource { get; private set; }
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
        public Android.Graphics.Color? ColorFilter { get; private set; }
        public void SetImageResource(int resId) { ImageResource = resId; Drawable = new Android.Graphics.Drawables.ResourceDrawable(resId); }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { Drawable = drawable; ImageResource = (drawable as Android.Graphics.Drawables.ResourceDrawable)?.ResourceId ?? 0; }
        public void SetColorFilter(Android.Graphics.Color color) => ColorFilter = color;
        public void ClearColorFilter() => ColorFilter = null;
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>A toast goes to the device's messages (Stubs.Device.DeviceState.Messages).</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        /// <summary>
        /// The duration is ignored here; on Android it sets how long the toast stays on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(AppResources.GetString(resId));
        public void Show() { lock (Stubs.Device.DeviceState.Messages) Stubs.Device.DeviceState.Messages.Add(_text); }
    }

    // ---- adapter views

    public interface IAdapter : Java.Lang.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Add(observer);
        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToList()) o.OnChanged(); }
    }

    /// <summary>
    /// A view showing an adapter's items. Rows are children of the view: whenever the adapter is set or
    /// notifies a change, the adapter view (on the next turn of the main loop) drops its rows and asks the
    /// adapter for every row again (GetView, or GetDropDownView for a spinner) — adapters do not add rows.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        IAdapter _adapter;
        readonly Observer _observer;
        bool _layoutPending;

        protected AdapterView(Context context) : base(context) { _observer = new Observer(this); }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

        public IAdapter RawAdapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                RequestRows();
            }
        }

        public int Count => _adapter?.Count ?? 0;
        public Java.Lang.Object GetItemAtPosition(int position) => _adapter?.GetItem(position);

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
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                var row = MakeRow(i);
                if (row != null) AddView(row);
            }
            OnRowsLaidOut();
        }

        /// <summary>
        /// convertView is always null, so no row is ever reused, and every item gets a row; Android
        /// passes recycled views when it has them and builds only the rows on screen.
        /// </summary>
        protected virtual View MakeRow(int position) => _adapter.GetView(position, null, this);
        protected virtual void OnRowsLaidOut() { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        /// <summary>Tell the item-click handlers the row at `position` was tapped.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool handled = ItemClick != null;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return handled;
        }

        /// <summary>The console's `item`: a tap on row `position` (a spinner selects it instead).</summary>
        public virtual void PerformItemClick(int position)
        {
            if (position < 0 || position >= Count) throw new ArgumentOutOfRangeException(nameof(position), $"no row {position} (rows: {Count})");
            PerformItemClick(GetChildAt(position), position, _adapter.GetItemId(position));
        }

        protected void RaiseItemSelected(int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position >= 0 ? _adapter?.GetItemId(position) ?? position : -1));

        protected void RaiseNothingSelected() => NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }

        sealed class Observer : Android.Database.DataSetObserver
        {
            readonly AdapterView _view;
            public Observer(AdapterView view) { _view = view; }
            public override void OnChanged() => _view.RequestRows();
            public override void OnInvalidated() => _view.RequestRows();
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual T Adapter { get => RawAdapter as T; set => RawAdapter = value; }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        int _selected = InvalidPosition;
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectedItemPosition => _selected;
        public Java.Lang.Object SelectedItem => _selected >= 0 && _selected < Count ? GetItemAtPosition(_selected) : null;
        public View SelectedView => GetChildAt(_selected);

        /// <summary>Select a row; a change raises ItemSelected.</summary>
        public virtual void SetSelection(int position)
        {
            if (position == _selected || position < 0 || position >= Count) return;
            _selected = position;
            RaiseItemSelected(position);
        }


        /// <summary>
        /// Every row is built with GetDropDownView; Android's spinner uses GetView for the selected
        /// item shown while closed and GetDropDownView only for the rows of the open list.
        /// </summary>
        protected override View MakeRow(int position) => Adapter.GetDropDownView(position, null, this);

        /// <summary>As Android: with items and no valid selection, the first is selected; with none, nothing.</summary>
        protected override void OnRowsLaidOut()
        {
            if (Count == 0) { if (_selected != InvalidPosition) { _selected = InvalidPosition; RaiseNothingSelected(); } }
            else if (_selected < 0 || _selected >= Count) { _selected = InvalidPosition; SetSelection(0); }
        }

        /// <summary>The console's `item` on a spinner picks the row.</summary>
        public override void PerformItemClick(int position)
        {
            if (position < 0 || position >= Count) throw new ArgumentOutOfRangeException(nameof(position), $"no item {position} (items: {Count})");
            SetSelection(position);
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Spinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Text
{
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
        IEditable Replace(int st, int en, Java.Lang.ICharSequence text);
        IEditable Replace(int st, int en, string text);
    }

    /// <summary>An editable text; on a TextView's EditableText every change goes through the view's watchers.</summary>
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        /// <summary>
        /// Only plain text is kept; spans cannot be set, unlike Android's SpannableStringBuilder.
        /// </summary>
        string _text;
        public SpannableStringBuilder() : this("") { }
        public SpannableStringBuilder(string text) { _text = text ?? ""; }
        protected virtual string Current => _text;
        protected virtual void Change(int start, int end, string replacement) => _text = _text.Substring(0, start) + replacement + _text.Substring(end);
        public int Length() => Current.Length;
        public char CharAt(int index) => Current[index];
        public override string ToString() => Current;
        public IEnumerator<char> GetEnumerator() => Current.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Current.GetEnumerator();
        public IEditable Replace(int st, int en, Java.Lang.ICharSequence text) => Replace(st, en, text?.ToString());
        public IEditable Replace(int st, int en, string text) { Change(st, en, text ?? ""); return this; }
    }

    public class AfterTextChangedEventArgs : EventArgs { }

}

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }
        static Color Of(int a, int r, int g, int b) => new Color((a << 24) | (r << 16) | (g << 8) | b);
        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        /// <summary>
        /// This stub gives no G property, while Android.Graphics.Color in Xamarin has one; the
        /// green byte is still in the packed value, for example through GetGreenComponent.
        /// </summary>
        public byte B => (byte)_argb;
        public int ToArgb() => _argb;
        public static implicit operator int(Color c) => c._argb;
        public static Color Rgb(int red, int green, int blue) => Of(255, red & 255, green & 255, blue & 255);
        public static int GetRedComponent(int color) => (color >> 16) & 255;
        public static int GetGreenComponent(int color) => (color >> 8) & 255;
        public static int GetBlueComponent(int color) => color & 255;
        public static Color ParseColor(string colorString) => new Color(AppResources.ParseColor(colorString));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public override string ToString() => $"#{_argb:X8}";
    }

    public class Canvas : Java.Lang.Object { }
    public class Bitmap : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 1 in this stub; Android's Drawable returns -1 by default, meaning it has no
        /// intrinsic height.
        /// </summary>
        public virtual int IntrinsicHeight => 1;
        /// <summary>
        /// The bounds are ignored here; Android's Drawable stores them and draws within them.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) { }
        /// <summary>
        /// A no-op in this stub, whereas Draw is abstract in Android and each drawable paints onto
        /// the canvas.
        /// </summary>
        public virtual void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        /// <summary>
        /// The colour is dropped in this stub; Android's ColorDrawable keeps it and fills its
        /// bounds with it.
        /// </summary>
        public ColorDrawable(Color color) { }
    }

    /// <summary>A drawable from a resource (stand-in: only its id is kept).</summary>
    public class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }
}
