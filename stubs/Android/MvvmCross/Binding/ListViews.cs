// Replacement for MvvmCross 5's bindable list views (stand-in, see README): MvxAdapter, MvxListView,
// MvxSpinner, MvxAppCompatSpinner and MvxSwipeRefreshLayout. Each row is inflated from the item template (`local:MvxItemTemplate`,
// `local:MvxDropDownItemTemplate`) with its item as data context; a template without bindings that is a
// text view (Android's simple_spinner_item) shows the item's text. ItemClick runs a command with the item;
// SelectedItem is two-way (SelectedItemChanged). A pull on MvxSwipeRefreshLayout runs its RefreshCommand
// (when it can execute); Refreshing binds as a plain property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

namespace MvvmCross.Binding.Droid.Views
{
    /// <summary>Carries a plain item where the host's adapter API wants a Java object.</summary>
    public class MvxJavaContainer : Java.Lang.Object
    {
        public MvxJavaContainer(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString() ?? "";
    }

    /// <summary>Makes bound rows for an items source; rows made before are unbound when rows are made again.</summary>
    public class MvxAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly List<MvxAndroidBindingContext> _rowContexts = new List<MvxAndroidBindingContext>();
        IEnumerable _itemsSource;
        int _itemTemplateId, _dropDownItemTemplateId;

        public MvxAdapter(Context context) { _context = context; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (ReferenceEquals(_itemsSource, value)) return;
                if (_itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged now) now.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        public int ItemTemplateId { get => _itemTemplateId; set { _itemTemplateId = value; NotifyDataSetChanged(); } }

        public int DropDownItemTemplateId { get => _dropDownItemTemplateId; set { _dropDownItemTemplateId = value; NotifyDataSetChanged(); } }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int Count => _itemsSource?.Cast<object>().Count() ?? 0;

        public object GetRawItem(int position) => _itemsSource?.Cast<object>().ElementAtOrDefault(position);

        public int GetPosition(object item)
        {
            int i = 0;
            if (_itemsSource != null)
                foreach (var x in _itemsSource)
                {
                    if (Equals(x, item)) return i;
                    i++;
                }
            return -1;
        }

        public override Java.Lang.Object GetItem(int position) => new MvxJavaContainer(GetRawItem(position));

        public override long GetItemId(int position) => position;

        /// <summary>
        /// Each call ignores convertView and inflates and binds a new row. MvvmCross's MvxAdapter
        /// instead reuses a recycled row and only gives it the new item as data context. Here each
        /// row's binding context stays in _rowContexts until ClearRows unbinds them.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => MakeRow(_itemTemplateId, position, parent);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            => MakeRow(_dropDownItemTemplateId != 0 ? _dropDownItemTemplateId : _itemTemplateId, position, parent);

        /// <summary>Unbinds the rows made so far (their views are being dropped).</summary>
        public void ClearRows()
        {
            foreach (var c in _rowContexts) c.ClearAllBindings();
            _rowContexts.Clear();
        }

        View MakeRow(int templateId, int position, ViewGroup parent)
        {
            var item = GetRawItem(position);
            if (templateId == 0) return new TextView(_context) { Text = item?.ToString() ?? "" };
            var rowContext = new MvxAndroidBindingContext(_context, item);
            var row = rowContext.BindingInflate(templateId, parent, false);
            _rowContexts.Add(rowContext);
            if (row is TextView text && row.Attributes?.GetAttributeValue(null, "MvxBind") == null) text.Text = item?.ToString() ?? "";
            return row;
        }
    }

    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }

        public MvxListView(Context context, IAttributeSet attrs, MvxAdapter adapter) : base(context, attrs)
        {
            adapter.ItemTemplateId = attrs?.GetAttributeResourceValue(null, "MvxItemTemplate", 0) ?? 0;
            Adapter = adapter;
            base.ItemClick += OnItemClick;
        }

        /// <summary>
        /// A new adapter set here does not take over ItemsSource or ItemTemplateId from the one it
        /// replaces, whereas MvvmCross's MvxListView copies both across.
        /// </summary>
        public new MvxAdapter Adapter { get => base.Adapter as MvxAdapter; set => base.Adapter = value; }

        public IEnumerable ItemsSource { get => Adapter.ItemsSource; set => Adapter.ItemsSource = value; }

        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }

        public new ICommand ItemClick { get; set; }

        void OnItemClick(object sender, ItemClickEventArgs e)
        {
            var item = Adapter.GetRawItem(e.Position);
            if (ItemClick != null && ItemClick.CanExecute(item)) ItemClick.Execute(item);
        }

        public override void LayoutRows()
        {
            Adapter?.ClearRows();
            base.LayoutRows();
        }
    }

    public class MvxSpinner : Spinner
    {
        object _selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }

        public MvxSpinner(Context context, IAttributeSet attrs, MvxAdapter adapter) : base(context, attrs)
        {
            adapter.ItemTemplateId = attrs?.GetAttributeResourceValue(null, "MvxItemTemplate", 0) ?? 0;
            adapter.DropDownItemTemplateId = attrs?.GetAttributeResourceValue(null, "MvxDropDownItemTemplate", 0) ?? 0;
            Adapter = adapter;
            ItemSelected += OnItemSelected;
        }

        public new MvxAdapter Adapter { get => base.Adapter as MvxAdapter; set => base.Adapter = value; }

        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set
            {
                Adapter.ItemsSource = value;
                ShowSelectedItem();
            }
        }

        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }

        public int DropDownItemTemplateId { get => Adapter.DropDownItemTemplateId; set => Adapter.DropDownItemTemplateId = value; }

        /// <summary>Raised when the person picks another item.</summary>
        public event EventHandler SelectedItemChanged;

        public new object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                ShowSelectedItem();
            }
        }

        void ShowSelectedItem()
        {
            var position = Adapter.GetPosition(_selectedItem);
            if (position >= 0 && position != SelectedItemPosition) SetSelection(position);
        }

        void OnItemSelected(object sender, ItemSelectedEventArgs e)
        {
            var item = Adapter.GetRawItem(e.Position);
            if (Equals(item, _selectedItem)) return;
            _selectedItem = item;
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void LayoutRows()
        {
            Adapter?.ClearRows();
            ShowSelectedItem();
            base.LayoutRows();
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat.Widget
{
    public class MvxAppCompatSpinner : MvvmCross.Binding.Droid.Views.MvxSpinner
    {
        public MvxAppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxSwipeRefreshLayout : Android.Support.V4.Widget.SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Refresh += (sender, e) =>
            {
                if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
            };
        }

        public ICommand RefreshCommand { get; set; }
    }
}
