// Replacement for MvvmCross 5's Android view presenter and its presentation attributes (stand-in, see README).
// Activities are found by view-model type (IMvxView<TViewModel> activities in the view assemblies), fragments
// by [MvxFragmentPresentation]: the host activity is shown first when it is not on top, then the fragment
// replaces its container's content (tag: the fragment's type name; back stack entry of that name when
// AddToBackStack). MvxClosePresentationHint pops the view model's fragment or finishes its activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views.Attributes;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Droid.Platform;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using FragmentActivity = Android.Support.V4.App.FragmentActivity;

namespace MvvmCross.Droid.Views.Attributes
{
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        /// <summary>Set by the presenter: the view class.</summary>
        public Type ViewType { get; set; }
        /// <summary>Set by the presenter: the view model shown.</summary>
        public Type ViewModelType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxFragmentPresentationAttribute() { }

        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = Android.Resource.Id.Content, bool addToBackStack = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; } = Android.Resource.Id.Content;
        public bool AddToBackStack { get; set; }
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        readonly Dictionary<Type, Type> _activities = new Dictionary<Type, Type>();
        readonly Dictionary<Type, MvxFragmentPresentationAttribute> _fragments = new Dictionary<Type, MvxFragmentPresentationAttribute>();
        readonly List<(MvxFragmentPresentationAttribute Attribute, MvxViewModelRequest Request)> _pendingFragments
            = new List<(MvxFragmentPresentationAttribute, MvxViewModelRequest)>();

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            foreach (var type in androidViewAssemblies.Distinct().SelectMany(SafeTypes).Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                var viewModelType = MvxViewModelHandoff.ViewModelTypeOf(type);
                if (viewModelType == null) continue;
                // Activities are indexed only by the IMvxView<TViewModel> interface they
                // implement. Unlike MvvmCross, which can also pair a view with its view model by
                // name, this stub never lets Show find an activity class that declares no such
                // interface.
                if (typeof(Activity).IsAssignableFrom(type)) _activities[viewModelType] = type;
                else if (typeof(Fragment).IsAssignableFrom(type) && type.GetCustomAttribute<MvxFragmentPresentationAttribute>() is MvxFragmentPresentationAttribute attribute)
                {
                    attribute.ViewType = type;
                    attribute.ViewModelType = viewModelType;
                    _fragments[viewModelType] = attribute;
                }
            }
        }

        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>The activity on top of the app's stack (null when none runs).</summary>
        protected Activity CurrentActivity => Mvx.TryResolve(out IMvxAndroidCurrentTopActivity top) ? top.Activity : null;

        protected Context ApplicationContext => Mvx.TryResolve(out IMvxAndroidGlobals globals) ? globals.ApplicationContext : Application.Context;

        public virtual void Show(MvxViewModelRequest request)
        {
            if (_fragments.TryGetValue(request.ViewModelType, out var fragment))
            {
                ShowFragment(fragment.ViewType, fragment, request);
                return;
            }
            var view = ActivityTypeFor(request.ViewModelType);
            var attribute = view.GetCustomAttribute<MvxActivityPresentationAttribute>() ?? new MvxActivityPresentationAttribute();
            attribute.ViewType = view;
            attribute.ViewModelType = request.ViewModelType;
            ShowActivity(view, attribute, request);
        }

        Type ActivityTypeFor(Type viewModelType)
            => _activities.TryGetValue(viewModelType, out var view) ? view
               : throw new KeyNotFoundException("No view found for " + viewModelType.FullName);

        protected virtual void ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
            => ShowIntent(CreateIntentForRequest(request));

        /// <summary>An intent for the request's activity, carrying the view model (or its type) in Mvx extras.</summary>
        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = new Intent(CurrentActivity ?? ApplicationContext, ActivityTypeFor(request.ViewModelType));
            MvxViewModelHandoff.Put(intent, request);
            if (CurrentActivity == null) intent.AddFlags(ActivityFlags.NewTask);
            return intent;
        }

        protected virtual void ShowIntent(Intent intent)
        {
            var activity = CurrentActivity;
            if (activity != null && !activity.IsFinishing) activity.StartActivity(intent);
            else
            {
                intent.AddFlags(ActivityFlags.NewTask);
                ApplicationContext.StartActivity(intent);
            }
        }

        /// <summary>Into the host activity's container; the host is started first when it isn't on top.</summary>
        protected virtual void ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var host = HostActivity(attribute);
            if (host != null)
            {
                PerformShowFragmentTransaction(host.SupportFragmentManager, attribute, request);
                return;
            }
            // The queued fragment is shown by OnActivityResumed once an activity matching
            // HostActivity resumes. The host itself is requested with a bare MvxViewModelRequest,
            // so it gets a view model newly loaded for its type rather than a passed instance.
            _pendingFragments.Add((attribute, request));
            Show(new MvxViewModelRequest(attribute.ActivityHostViewModelType));
        }

        FragmentActivity HostActivity(MvxFragmentPresentationAttribute attribute)
        {
            var current = CurrentActivity as FragmentActivity;
            if (current == null || current.IsFinishing) return null;
            if (attribute.ActivityHostViewModelType == null) return current;
            return current is IMvxView view && attribute.ActivityHostViewModelType.IsInstanceOfType(view.ViewModel) ? current : null;
        }

        /// <summary>Called by the Mvx activities when they resume: fragments waiting for that host are shown.</summary>
        public void OnActivityResumed(Activity activity)
        {
            foreach (var pending in _pendingFragments.ToList())
            {
                if (HostActivity(pending.Attribute) != activity) continue;
                _pendingFragments.Remove(pending);
                PerformShowFragmentTransaction(((FragmentActivity)activity).SupportFragmentManager, pending.Attribute, pending.Request);
            }
        }

        protected virtual void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var fragment = (Fragment)Activator.CreateInstance(attribute.ViewType);
            if (fragment is IMvxView view) view.ViewModel = LoadViewModel(request);
            var tag = FragmentTag(attribute.ViewType);
            var transaction = fragmentManager.BeginTransaction();
            OnBeforeFragmentChanging(transaction, fragment, attribute);
            transaction.Replace(attribute.FragmentContentId, fragment, tag);
            if (attribute.AddToBackStack) transaction.AddToBackStack(tag);
            OnFragmentChanging(transaction, fragment, attribute);
            transaction.Commit();
        }

        protected virtual string FragmentTag(Type fragmentType) => fragmentType.Name;

        protected virtual void OnBeforeFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute) { }

        protected virtual void OnFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute) { }

        static IMvxViewModel LoadViewModel(MvxViewModelRequest request)
            => Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint close) Close(close.ViewModelToClose);
        }

        /// <summary>The view model's fragment leaves (popped from the back stack, else removed); or its activity finishes.</summary>
        public virtual bool Close(IMvxViewModel toClose)
        {
            if (CurrentActivity is FragmentActivity current)
            {
                var manager = current.SupportFragmentManager;
                var fragment = manager.Fragments.LastOrDefault(f => f is IMvxView v && ReferenceEquals(v.ViewModel, toClose));
                if (fragment != null)
                {
                    bool onBackStack = Enumerable.Range(0, manager.BackStackEntryCount).Any(i => manager.GetBackStackEntryAt(i).Name == fragment.Tag);
                    if (onBackStack) manager.PopBackStack(fragment.Tag, FragmentManager.PopBackStackInclusive);
                    else manager.BeginTransaction().Remove(fragment).Commit();
                    return true;
                }
            }
            foreach (var activity in Stubs.Android.AndroidDevice.Activities.Reverse())
            {
                if (activity is IMvxView view && ReferenceEquals(view.ViewModel, toClose) && !activity.IsFinishing)
                {
                    activity.Finish();
                    return true;
                }
            }
            return false;
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatViewPresenter : MvvmCross.Droid.Views.MvxAndroidViewPresenter
    {
        public MvxAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies) { }
    }
}
