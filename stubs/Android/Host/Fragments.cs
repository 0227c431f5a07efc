// Stand-in for the Android support library v4 (Android.Support.V4.App: Fragment, FragmentManager,
// FragmentTransaction, FragmentActivity, NotificationCompat; Android.Support.V4.Content.ContextCompat):
// fragment lifecycle following the activity, transactions, the back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Stubs.Android;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { }
        public FragmentManager SupportFragmentManager => Fragments;
    }

    /// <summary>A support fragment; its FragmentManager moves it through the lifecycle with its activity.</summary>
    public class Fragment : Java.Lang.Object
    {
        bool _hasOptionsMenu;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        internal int State;
        internal bool Created;
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public FragmentManager FragmentManager { get; internal set; }
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool RetainInstance { get; set; }
        /// <summary>
        /// Setting HasOptionsMenu here invalidates the menu whenever an activity is set, even when
        /// the value is unchanged or the fragment is hidden or not added; Android invalidates only
        /// on a change while the fragment is added and shown.
        /// </summary>
        public bool HasOptionsMenu { get => _hasOptionsMenu; set { _hasOptionsMenu = value; Activity?.InvalidateOptionsMenu(); } }
        public bool IsAdded { get; internal set; }
        public bool IsHidden { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsShown;
        /// <summary>
        /// An unattached fragment gets the system resources in this stub, unlike the support
        /// library, where reading Resources on a fragment with no host throws
        /// IllegalStateException.
        /// </summary>
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.System;
        public string GetString(int resId) => AppResources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual void OnAttach(Context context) { }
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    /// <summary>
    /// Adds, replaces and removes fragments in the activity's containers; keeps the back stack. Commit and
    /// PopBackStack run on the next turn of the main loop; ExecutePendingTransactions and the *Immediate
    /// variants now.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;
        internal const int CreatedState = 1, ActivityCreated = 2, StartedState = 3, ResumedState = 4;

        readonly FragmentActivity _host;
        readonly Android.App.Activity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<BackStackRecord> _backStack = new List<BackStackRecord>();
        readonly List<Func<bool>> _pending = new List<Func<bool>>();
        bool _executing, _scheduled;
        int _state, _nextId;

        internal FragmentManager(Android.App.Activity activity) { _activity = activity; _host = activity as FragmentActivity; }

        public interface IBackStackEntry { int Id { get; } string Name { get; } }

        public FragmentTransaction BeginTransaction() => new BackStackRecord(this);
        public int BackStackEntryCount => _backStack.Count;
        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];
        public IList<Fragment> Fragments => _added.ToList();

        public Fragment FindFragmentById(int id) =>
            Enumerable.Reverse(_added).FirstOrDefault(f => f.Id == id) ?? AllKnown().LastOrDefault(f => f.Id == id);
        public Fragment FindFragmentByTag(string tag) =>
            tag == null ? null : Enumerable.Reverse(_added).FirstOrDefault(f => f.Tag == tag) ?? AllKnown().LastOrDefault(f => f.Tag == tag);

        IEnumerable<Fragment> AllKnown() => _backStack.SelectMany(r => r.Ops.SelectMany(o => o.Removed.Append(o.Fragment))).Where(f => f != null);

        // ---- queue

        void Enqueue(Func<bool> action)
        {
            _pending.Add(action);
            if (_scheduled) return;
            _scheduled = true;
            MainThread.Post(() => { _scheduled = false; ExecutePendingTransactions(); });
        }

        public bool ExecutePendingTransactions()
        {
            if (_executing) return false;
            bool any = false;
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                {
                    var next = _pending[0];
                    _pending.RemoveAt(0);
                    any |= next();
                }
            }
            finally { _executing = false; }
            return any;
        }

        internal int Commit(BackStackRecord record, bool now)
        {
            if (record.AddToBackStackRequested) record.Id = _nextId++;
            if (now) { ExecutePendingTransactions(); Execute(record); }
            else Enqueue(() => { Execute(record); return true; });
            return record.AddToBackStackRequested ? record.Id : -1;
        }

        public void PopBackStack() => Enqueue(() => PopTo(null, -1, 0));
        public void PopBackStack(string name, int flags) => Enqueue(() => PopTo(name, -1, flags));
        public void PopBackStack(int id, int flags) => Enqueue(() => PopTo(null, id, flags));
        public bool PopBackStackImmediate() { ExecutePendingTransactions(); return PopTo(null, -1, 0); }

        /// <summary>Android's rule: no name and no id pops the top (or, inclusive, everything); else pops down to
        /// the newest entry with that name or id, which goes too when inclusive.</summary>
        bool PopTo(string name, int id, int flags)
        {
            if (_backStack.Count == 0) return false;
            bool inclusive = (flags & PopBackStackInclusive) != 0;
            int keep;
            if (name == null && id < 0) keep = inclusive ? 0 : _backStack.Count - 1;
            else
            {
                int found = _backStack.FindLastIndex(r => name != null ? r.Name == name : r.Id == id);
                if (found < 0) return false;
                keep = inclusive ? found : found + 1;
            }
            if (keep >= _backStack.Count) return false;
            while (_backStack.Count > keep)
            {
                var record = _backStack[_backStack.Count - 1];
                _backStack.RemoveAt(_backStack.Count - 1);
                Reverse(record);
            }
            Changed();
            return true;
        }

        // ---- execution

        void Execute(BackStackRecord record)
        {
            foreach (var op in record.Ops)
            {
                switch (op.Kind)
                {
                    case OpKind.Add: AddFragment(op.Fragment, op.ContainerId, op.Tag); break;
                    case OpKind.Replace:
                        op.Removed = _added.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList();
                        foreach (var f in op.Removed) RemoveFragment(f, record.AddToBackStackRequested);
                        AddFragment(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case OpKind.Remove: RemoveFragment(op.Fragment, record.AddToBackStackRequested); break;
                    case OpKind.Hide: SetHidden(op.Fragment, true); break;
                    case OpKind.Show: SetHidden(op.Fragment, false); break;
                }
            }
            if (record.AddToBackStackRequested) _backStack.Add(record);
            Changed();
        }

        void Reverse(BackStackRecord record)
        {
            foreach (var op in Enumerable.Reverse(record.Ops))
            {
                switch (op.Kind)
                {
                    case OpKind.Add: RemoveFragment(op.Fragment, false); break;
                    case OpKind.Replace:
                        RemoveFragment(op.Fragment, false);
                        foreach (var f in op.Removed) AddFragment(f, f.Id, f.Tag);
                        break;
                    case OpKind.Remove: AddFragment(op.Fragment, op.Fragment.Id, op.Fragment.Tag); break;
                    case OpKind.Hide: SetHidden(op.Fragment, false); break;
                    case OpKind.Show: SetHidden(op.Fragment, true); break;
                }
            }
        }

        void Changed()
        {
            _activity.InvalidateOptionsMenu();
        }

        void AddFragment(Fragment f, int containerId, string tag)
        {
            if (_added.Contains(f)) return;
            if (containerId != 0) f.Id = containerId;
            if (tag != null) f.Tag = tag;
            f.FragmentManager = this;
            f.IsAdded = true; f.IsRemoving = false;
            _added.Add(f);
            Move(f, _state);
        }

        void RemoveFragment(Fragment f, bool keepForBackStack)
        {
            if (!_added.Remove(f)) return;
            f.IsAdded = false; f.IsRemoving = true;
            Move(f, keepForBackStack ? CreatedState : 0);
        }

        void SetHidden(Fragment f, bool hidden)
        {
            if (f.IsHidden == hidden) return;
            f.IsHidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(hidden);
        }

        /// <summary>The activity moved to a new state: bring every added fragment along (0: destroy all).</summary>
        internal void DispatchState(int state)
        {
            _state = state;
            if (state > 0) ExecutePendingTransactions();
            foreach (var f in _added.ToList()) Move(f, state);
            if (state == 0)
            {
                foreach (var f in AllKnown().Distinct().ToList()) Move(f, 0);
                _backStack.Clear();
            }
        }

        void Move(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case 0:
                        f.Activity = _host;
                        f.OnAttach(_activity);
                        f.OnAttach((Android.App.Activity)_activity);
                        // This stub keeps no saved state: OnCreate, OnCreateView, OnViewCreated
                        // and OnActivityCreated always get a null bundle, whereas Android passes
                        // the saved bundle when it recreates a fragment.
                        if (!f.Created) { f.Created = true; f.OnCreate(null); }
                        break;
                    case CreatedState:
                        var container = f.Id != 0 ? _activity.FindViewById(f.Id) as ViewGroup : null;
                        if (f.Id != 0 && container == null)
                            throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{f.Id:x} ({AppResources.GetName(f.Id)}) for fragment {f.GetType().Name}");
                        var view = f.OnCreateView(_activity.LayoutInflater, container, null);
                        f.View = view;
                        if (view != null)
                        {
                            if (f.IsHidden) view.Visibility = ViewStates.Gone;
                            container?.AddView(view);
                            f.OnViewCreated(view, null);
                        }
                        f.OnActivityCreated(null);
                        break;
                    case ActivityCreated: f.OnStart(); break;
                    case StartedState: f.OnResume(); break;
                }
                f.State++;
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case ResumedState: f.OnPause(); break;
                    case StartedState: f.OnStop(); break;
                    case ActivityCreated:
                        f.OnDestroyView();
                        if (f.View?.Parent is ViewGroup parent) parent.RemoveView(f.View);
                        f.View = null;
                        break;
                    case CreatedState:
                        f.OnDestroy();
                        f.Created = false;
                        f.OnDetach();
                        f.Activity = null;
                        break;
                }
                f.State--;
            }
        }

        // ---- options menu

        IEnumerable<Fragment> MenuFragments => _added.Where(f => f.HasOptionsMenu && !f.IsHidden && f.State >= ActivityCreated).ToList();

        internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater) { foreach (var f in MenuFragments) f.OnCreateOptionsMenu(menu, inflater); }
        internal void DispatchPrepareOptionsMenu(IMenu menu) { foreach (var f in MenuFragments) f.OnPrepareOptionsMenu(menu); }
        internal bool DispatchOptionsItemSelected(IMenuItem item) => MenuFragments.Any(f => f.OnOptionsItemSelected(item));

        internal enum OpKind { Add, Replace, Remove, Hide, Show }

        internal sealed class Op
        {
            public OpKind Kind; public int ContainerId; public Fragment Fragment; public string Tag;
            public List<Fragment> Removed = new List<Fragment>();
        }

        internal sealed class BackStackRecord : FragmentTransaction, IBackStackEntry
        {
            readonly FragmentManager _manager;
            bool _committed;
            public BackStackRecord(FragmentManager manager) { _manager = manager; }
            public List<Op> Ops { get; } = new List<Op>();
            public int Id { get; set; } = -1;
            public string Name { get; private set; }
            public bool AddToBackStackRequested { get; private set; }

            FragmentTransaction Add(OpKind kind, int containerId, Fragment f, string tag) { Ops.Add(new Op { Kind = kind, ContainerId = containerId, Fragment = f, Tag = tag }); return this; }
            public override FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(OpKind.Add, containerViewId, fragment, null);
            public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Add(OpKind.Add, containerViewId, fragment, tag);
            public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Add(OpKind.Replace, containerViewId, fragment, null);
            public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Add(OpKind.Replace, containerViewId, fragment, tag);
            public override FragmentTransaction Remove(Fragment fragment) => Add(OpKind.Remove, 0, fragment, null);
            public override FragmentTransaction Hide(Fragment fragment) => Add(OpKind.Hide, 0, fragment, null);
            public override FragmentTransaction Show(Fragment fragment) => Add(OpKind.Show, 0, fragment, null);
            public override FragmentTransaction AddToBackStack(string name) { AddToBackStackRequested = true; Name = name; return this; }
            int Go(bool now)
            {
                if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
                _committed = true;
                return _manager.Commit(this, now);
            }
            /// <summary>
            /// There is no check for saved activity state, so Commit never throws here and acts
            /// exactly like CommitAllowingStateLoss; on Android, Commit after the activity has
            /// saved its state throws IllegalStateException.
            /// </summary>
            public override int Commit() => Go(false);
            public override int CommitAllowingStateLoss() => Go(false);
            /// <summary>
            /// A transaction marked with AddToBackStack is accepted by CommitNow in this stub and
            /// goes onto the back stack, whereas Android throws IllegalStateException for it.
            /// </summary>
            public override void CommitNow() => Go(true);
        }
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Remove(Fragment fragment);
        public abstract FragmentTransaction Hide(Fragment fragment);
        public abstract FragmentTransaction Show(Fragment fragment);
        public abstract FragmentTransaction AddToBackStack(string name);
        /// <summary>
        /// All four animation ids are ignored and no animation ever runs, unlike Android, which
        /// plays the given enter and exit animations and the pop ones when the back stack is
        /// popped.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public abstract int Commit();
        public abstract int CommitAllowingStateLoss();
        public abstract void CommitNow();
    }

    public class NotificationCompat
    {

        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification _n = new Android.App.Notification();
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _n.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { _n.ContentIntent = intent; return this; }
            /// <summary>
            /// The sound is dropped in this stub, whereas Android's builder sets it on the
            /// notification.
            /// </summary>
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetStyle(Style style) { if (style is BigTextStyle b) _n.BigText = b.Text; return this; }
            public Android.App.Notification Build() => _n;
        }

        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            internal string Text;
            public BigTextStyle() { }
            public BigTextStyle BigText(string cs) { Text = cs; return this; }
        }
    }

}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => AppResources.GetColor(id);
    }
}
