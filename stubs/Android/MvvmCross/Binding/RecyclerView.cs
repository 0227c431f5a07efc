// Replacement for MvvmCross 5's MvxRecyclerView and MvxRecyclerAdapter (stand-in, see README): one row per
// item of ItemsSource, inflated from `local:MvxItemTemplate` with the item as its data context; a tap on a
// row runs ItemClick with the item (when it can execute).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        ICommand ItemClick { get; set; }
        object GetItem(int position);
    }

    public class MvxRecyclerViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, MvxAndroidBindingContext context) : base(itemView) { BindingContext = context; }

        public MvxAndroidBindingContext BindingContext { get; }

        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    public class MvxRecyclerAdapter : Android.Support.V7.Widget.RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        readonly List<MvxRecyclerViewHolder> _holders = new List<MvxRecyclerViewHolder>();
        IEnumerable _itemsSource;
        int _itemTemplateId;

        public MvxRecyclerAdapter() { }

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

        public ICommand ItemClick { get; set; }

        /// <summary>
        /// Any change to the collection redraws every row in this stub. MvvmCross's own adapter
        /// instead maps the change action to item-range notifications such as
        /// NotifyItemRangeInserted, and keeps a full refresh for Reset.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int ItemCount => _itemsSource?.Cast<object>().Count() ?? 0;

        public object GetItem(int position) => _itemsSource?.Cast<object>().ElementAtOrDefault(position);

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var context = new MvxAndroidBindingContext(parent.Context);
            var view = _itemTemplateId != 0 ? context.BindingInflate(_itemTemplateId, parent, false) : new TextView(parent.Context);
            var holder = new MvxRecyclerViewHolder(view, context);
            view.Click += (s, e) =>
            {
                var item = holder.DataContext;
                if (ItemClick != null && ItemClick.CanExecute(item)) ItemClick.Execute(item);
            };
            _holders.Add(holder);
            return holder;
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var item = GetItem(position);
            var mvxHolder = (MvxRecyclerViewHolder)holder;
            mvxHolder.DataContext = item;
            if (_itemTemplateId == 0 && holder.ItemView is TextView text) text.Text = item?.ToString() ?? "";
        }

        /// <summary>Unbinds the rows made so far (their views are being dropped).</summary>
        public void ClearRows()
        {
            foreach (var h in _holders) h.BindingContext.ClearAllBindings();
            _holders.Clear();
        }
    }

    public class MvxRecyclerView : Android.Support.V7.Widget.RecyclerView
    {
        public MvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0, new MvxRecyclerAdapter()) { }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new MvxRecyclerAdapter()) { }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle)
        {
            if (adapter == null) return;
            adapter.ItemTemplateId = attrs?.GetAttributeResourceValue(null, "MvxItemTemplate", 0) ?? 0;
            SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(context));
            SetAdapter((Android.Support.V7.Widget.RecyclerView.Adapter)adapter);
        }

        public new IMvxRecyclerAdapter Adapter => GetAdapter() as IMvxRecyclerAdapter;

        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }

        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }

        public ICommand ItemClick { get => Adapter?.ItemClick; set => Adapter.ItemClick = value; }

        public override void LayoutRows()
        {
            (GetAdapter() as MvxRecyclerAdapter)?.ClearRows();
            base.LayoutRows();
        }
    }
}
