// Replacement for MvvmCross 5's Android binding context and BindingInflate (stand-in, see README): a layout
// is inflated by the host's LayoutInflater and every view made from it that carries `local:MvxBind` is
// bound on this context.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        Context Context { get; set; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        [ThreadStatic] static List<View> _created;
        static bool _hooked;

        public MvxAndroidBindingContext(Context context, object dataContext = null) : base(dataContext)
        {
            Context = context;
        }

        public Context Context { get; set; }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        /// <summary>Inflates, then binds each new view's MvxBind on this context.</summary>
        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            Hook();
            var created = new List<View>();
            var outer = _created;
            _created = created;
            View view;
            try { view = LayoutInflater.From(Context).Inflate(resourceId, viewGroup, attachToRoot); }
            finally { _created = outer; }
            foreach (var v in created)
            {
                var bind = v.Attributes?.GetAttributeValue(null, "MvxBind");
                if (!string.IsNullOrWhiteSpace(bind)) BindDescribed(v, bind);
            }
            return view;
        }

        static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            LayoutInflater.ViewCreated += (view, attrs) => _created?.Add(view);
        }
    }

    public static class MvxAndroidBindingContextHelpers
    {
        /// <summary>Inflates a layout bound to the owner's data context (fragments, activities).</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => AndroidContext(owner).BindingInflate(resourceId, viewGroup);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => AndroidContext(owner).BindingInflate(resourceId, viewGroup, attachToRoot);

        static IMvxAndroidBindingContext AndroidContext(IMvxBindingContextOwner owner)
        {
            var context = owner.BindingContext as IMvxAndroidBindingContext;
            if (context == null)
            {
                context = new MvxAndroidBindingContext(null, owner.BindingContext?.DataContext);
                owner.BindingContext = context;
            }
            if (owner is Context c) context.Context = c;
            else if (owner is Android.Support.V4.App.Fragment f && f.Activity != null) context.Context = f.Activity;
            return context;
        }
    }
}
