// Stand-in for AndroidX.Activity.ComponentActivity and AndroidX.Fragment.App (Fragment, FragmentActivity,
// FragmentManager, FragmentTransaction). Fragments follow their host's state in AndroidX's order (attach,
// create, create view into the container, start, resume, and back down); a transaction's fragment view goes into
// the container view with its id. Commit runs on the main looper, CommitNow at once, and either throws after the
// host saved its state, as AndroidX does. Each fragment has a ViewModelStore kept through the activity's
// ViewModelStore, so it survives a re-created activity and is cleared when the fragment is really destroyed. On
// re-creation the fragment manager re-instantiates its fragments (public parameterless constructor) in the new
// activity, as Android restores them.
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Lifecycle;
using LifecycleEvent = AndroidX.Lifecycle.Lifecycle.Event;
using LifecycleState = AndroidX.Lifecycle.Lifecycle.State;

namespace AndroidX.Activity
{
    [Register("androidx/activity/ComponentActivity", DoNotGenerateAcw = true)]
    public class ComponentActivity : Android.App.Activity, ILifecycleOwner, IViewModelStoreOwner
    {
        private readonly LifecycleRegistry _lifecycle;
        private ViewModelStore? _viewModelStore;

        public ComponentActivity() => _lifecycle = new LifecycleRegistry(this);

        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            => _lifecycle = new LifecycleRegistry(this);

        public global::AndroidX.Lifecycle.Lifecycle Lifecycle => _lifecycle;

        public ViewModelStore ViewModelStore => _viewModelStore ??= new ViewModelStore();

        internal override void AfterLifecycleCallback(Android.App.ActivityState state)
        {
            switch (state)
            {
                case Android.App.ActivityState.Created:
                    _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnCreate);
                    break;
                case Android.App.ActivityState.Started:
                    _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnStart);
                    break;
                case Android.App.ActivityState.Resumed:
                    _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnResume);
                    break;
            }
        }

        internal override void BeforeLifecycleCallback(Android.App.ActivityState state)
        {
            switch (state)
            {
                case Android.App.ActivityState.Paused:
                    _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnPause);
                    break;
                case Android.App.ActivityState.Stopped:
                    _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnStop);
                    break;
                case Android.App.ActivityState.Destroyed:
                    if (!IsChangingConfigurations)
                    {
                        _viewModelStore?.Clear();
                    }

                    _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnDestroy);
                    break;
            }
        }

        internal override object? RetainNonConfiguration() => _viewModelStore;

        internal override void RestoreNonConfiguration(object? retained) => _viewModelStore = retained as ViewModelStore;
    }
}

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private const string FragmentsKey = "android:support:fragments";
        private readonly FragmentManager _fragments;

        public FragmentActivity() => _fragments = new FragmentManager(new ActivityHost(this));

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            => _fragments = new FragmentManager(new ActivityHost(this));

        public FragmentManager SupportFragmentManager => _fragments;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState?.GetState<FragmentManager.SavedState>(FragmentsKey) is { } saved)
            {
                _fragments.RestoreAllState(saved);
            }

            _fragments.DispatchCreate();
        }

        protected override void OnStart()
        {
            _fragments.NoteStateNotSaved();
            _fragments.DispatchActivityCreated();
            base.OnStart();
            _fragments.DispatchStart();
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            _fragments.DispatchResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _fragments.DispatchPause();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutState(FragmentsKey, _fragments.SaveAllState());
        }

        protected override void OnStop()
        {
            base.OnStop();
            _fragments.DispatchStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _fragments.DispatchDestroy();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            _fragments.DispatchLowMemory();
        }

        internal override bool DispatchCreateOptionsMenu(IMenu menu) => _fragments.DispatchCreateOptionsMenu(menu, MenuInflater);

        internal override bool DispatchPrepareOptionsMenu(IMenu menu) => _fragments.DispatchPrepareOptionsMenu(menu);

        internal override bool DispatchOptionsItemSelected(IMenuItem item) => _fragments.DispatchOptionsItemSelected(item);

        private sealed class ActivityHost : FragmentManager.IHost
        {
            private const string StoresKey = "androidx.lifecycle.ViewModelProvider.DefaultKey:androidx.fragment.app.FragmentManagerViewModel";
            private readonly FragmentActivity _activity;

            public ActivityHost(FragmentActivity activity) => _activity = activity;

            public Context Context => _activity;
            public FragmentActivity Activity => _activity;
            public Fragment? Parent => null;
            public bool IsChangingConfigurations => _activity.IsChangingConfigurations;
            public View? FindContainer(int id) => _activity.FindViewById(id);

            public FragmentManager.Stores GetStores()
            {
                var store = _activity.ViewModelStore;
                if (store.Get(StoresKey) is not FragmentManager.Stores stores)
                {
                    stores = new FragmentManager.Stores();
                    store.Put(StoresKey, stores);
                }

                return stores;
            }
        }
    }

    [Register("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object, ILifecycleOwner, IViewModelStoreOwner
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ViewCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        private readonly int _contentLayoutId;
        private LifecycleRegistry _lifecycle;
        private FragmentManager? _child;
        private bool _hasOptionsMenu;

        public Fragment()
        {
            _lifecycle = new LifecycleRegistry(this);
        }

        public Fragment(int contentLayoutId) : this() => _contentLayoutId = contentLayoutId;

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _lifecycle = new LifecycleRegistry(this);
        }

        internal string Who { get; set; } = Guid.NewGuid().ToString();
        internal int State { get; set; }
        internal int ContainerId { get; set; }
        internal FragmentManager? Manager { get; set; }
        internal bool Removing { get; set; }
        internal bool Hidden { get; set; }
        internal Bundle? SavedFragmentState { get; set; }
        internal FragmentManager.SavedState? SavedChildState { get; set; }

        public global::AndroidX.Lifecycle.Lifecycle Lifecycle => _lifecycle;

        public ViewModelStore ViewModelStore
            => Manager?.StoresOf.StoreFor(Who) ?? throw new Java.Lang.IllegalStateException("Can't access ViewModels from detached fragment");

        public Context? Context => Manager?.Host.Context;

        public FragmentActivity? Activity => Manager?.Host.Activity;

        public View? View { get; private set; }

        public string? Tag { get; internal set; }

        public int Id => ContainerId;

        public Bundle? Arguments { get; set; }

        public Fragment? ParentFragment => Manager?.Host.Parent;

        public FragmentManager ParentFragmentManager => Manager ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not associated with a fragment manager.");

        public FragmentManager? FragmentManager => Manager;

        public FragmentManager ChildFragmentManager
            => _child ??= Manager == null ? throw new Java.Lang.IllegalStateException($"Fragment {this} has not been attached yet.") : new FragmentManager(new ChildHost(this));

        public bool IsAdded => Manager != null && !Removing;

        public bool IsRemoving => Removing;

        public bool IsHidden => Hidden;

        public bool IsResumed => State == Resumed;

        public bool IsVisible => IsAdded && !Hidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;

        public bool IsStateSaved => Manager?.IsStateSaved ?? false;

        public bool HasOptionsMenu => _hasOptionsMenu;

        public Resources Resources => RequireContext().Resources;

        public LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.");

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");

        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException($"Fragment {this} did not return a View from onCreateView() or this was called before onCreateView().");

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);

        public void SetHasOptionsMenu(bool hasMenu)
        {
            if (_hasOptionsMenu == hasMenu)
            {
                return;
            }

            _hasOptionsMenu = hasMenu;
            if (IsAdded && !Hidden)
            {
                Activity?.InvalidateOptionsMenu();
            }
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        public virtual View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
            => _contentLayoutId != 0 ? inflater.Inflate(_contentLayoutId, container, false) : null;

        public virtual void OnViewCreated(View view, Bundle? savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle? savedInstanceState)
        {
        }

        public virtual void OnViewStateRestored(Bundle? savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public override string ToString() => $"{GetType().Name}{{{Who}}}" + (Tag != null ? $" tag={Tag}" : string.Empty);

        internal FragmentManager? ChildManagerIfAny => _child;

        internal void PerformCreate()
        {
            if (_lifecycle.CurrentState == LifecycleState.Destroyed)
            {
                _lifecycle = new LifecycleRegistry(this);
            }

            OnCreate(SavedFragmentState);
            if (SavedChildState != null)
            {
                ChildFragmentManager.RestoreAllState(SavedChildState);
                SavedChildState = null;
            }

            _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnCreate);
            _child?.DispatchCreate();
        }

        internal void PerformCreateView(ViewGroup? container)
        {
            var view = OnCreateView(LayoutInflater.From(RequireContext()), container, SavedFragmentState);
            View = view;
            if (view == null)
            {
                return;
            }

            if (container != null)
            {
                container.AddView(view);
            }

            if (Hidden)
            {
                view.Visibility = ViewStates.Gone;
            }

            OnViewCreated(view, SavedFragmentState);
        }

        internal void PerformActivityCreated()
        {
            OnActivityCreated(SavedFragmentState);
            _child?.DispatchActivityCreated();
            OnViewStateRestored(SavedFragmentState);
            SavedFragmentState = null;
        }

        internal void PerformStart()
        {
            OnStart();
            _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnStart);
            _child?.DispatchStart();
        }

        internal void PerformResume()
        {
            OnResume();
            _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnResume);
            _child?.DispatchResume();
        }

        internal void PerformPause()
        {
            _child?.DispatchPause();
            _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnPause);
            OnPause();
        }

        internal void PerformStop()
        {
            _child?.DispatchStop();
            _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnStop);
            OnStop();
        }

        internal void PerformDestroyView()
        {
            _child?.DispatchDestroyView();
            OnDestroyView();
            if (View?.Parent is ViewGroup parent)
            {
                parent.RemoveView(View);
            }

            View = null;
        }

        internal void PerformDestroy()
        {
            _child?.DispatchDestroy();
            _lifecycle.HandleLifecycleEvent(LifecycleEvent.OnDestroy);
            OnDestroy();
            _child = null;
        }

        /// <summary>
        /// Only the bundle filled by the fragment's own OnSaveInstanceState is kept. Unlike
        /// AndroidX, the state of the fragment's view hierarchy, such as text typed into its views,
        /// is neither saved nor restored.
        /// </summary>
        internal Bundle PerformSaveInstanceState()
        {
            var bundle = new Bundle();
            OnSaveInstanceState(bundle);
            return bundle;
        }

        private sealed class ChildHost : FragmentManager.IHost
        {
            private readonly Fragment _parent;

            public ChildHost(Fragment parent) => _parent = parent;

            public Context Context => _parent.RequireContext();
            public FragmentActivity? Activity => _parent.Activity;
            public Fragment? Parent => _parent;
            public bool IsChangingConfigurations => _parent.Manager?.Host.IsChangingConfigurations ?? false;
            public View? FindContainer(int id) => _parent.View?.FindViewById(id);
            public FragmentManager.Stores GetStores() => _parent.ParentFragmentManager.StoresOf.ChildrenFor(_parent.Who);
        }
    }

    [Register("androidx/fragment/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _added = new();
        private readonly List<FragmentTransaction> _pending = new();
        private int _state;
        private bool _executing;
        private Stores? _stores;

        internal FragmentManager(IHost host) => Host = host;

        internal IHost Host { get; }

        internal Stores StoresOf => _stores ??= Host.GetStores();

        public IList<Fragment> Fragments => _added.ToList();

        public bool IsStateSaved { get; private set; }

        public bool IsDestroyed { get; private set; }

        public FragmentTransaction BeginTransaction() => new(this);

        public Fragment? FindFragmentByTag(string? tag) => tag == null ? null : _added.LastOrDefault(f => f.Tag == tag);

        public Fragment? FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id);

        /// <summary>
        /// Unlike AndroidX, neither this method nor CommitNow checks that the caller is on the
        /// host's main thread. AndroidX throws IllegalStateException when either is called from
        /// another thread.
        /// </summary>
        public bool ExecutePendingTransactions()
        {
            if (_executing)
            {
                throw new Java.Lang.IllegalStateException("FragmentManager is already executing transactions");
            }

            var any = false;
            while (_pending.Count > 0)
            {
                var next = _pending[0];
                _pending.RemoveAt(0);
                Run(next);
                any = true;
            }

            return any;
        }

        internal void Enqueue(FragmentTransaction transaction, bool allowStateLoss)
        {
            CheckStateLoss(allowStateLoss);
            _pending.Add(transaction);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!_executing && !IsDestroyed)
                {
                    ExecutePendingTransactions();
                }
            });
        }

        internal void RunNow(FragmentTransaction transaction, bool allowStateLoss)
        {
            CheckStateLoss(allowStateLoss);
            Run(transaction);
        }

        private void CheckStateLoss(bool allowStateLoss)
        {
            if (IsDestroyed)
            {
                throw new Java.Lang.IllegalStateException("FragmentManager has been destroyed");
            }

            if (!allowStateLoss && IsStateSaved)
            {
                throw new Java.Lang.IllegalStateException("Can not perform this action after onSaveInstanceState");
            }
        }

        private void Run(FragmentTransaction transaction)
        {
            _executing = true;
            try
            {
                foreach (var op in transaction.Ops)
                {
                    switch (op.Kind)
                    {
                        case FragmentTransaction.OpKind.Add:
                            Add(op.Fragment);
                            break;
                        case FragmentTransaction.OpKind.Replace:
                            foreach (var old in _added.Where(f => f.ContainerId == op.Fragment.ContainerId && f != op.Fragment).ToList())
                            {
                                Remove(old);
                            }

                            if (!_added.Contains(op.Fragment))
                            {
                                Add(op.Fragment);
                            }

                            break;
                        case FragmentTransaction.OpKind.Remove:
                            Remove(op.Fragment);
                            break;
                        case FragmentTransaction.OpKind.Show:
                        case FragmentTransaction.OpKind.Hide:
                            var hide = op.Kind == FragmentTransaction.OpKind.Hide;
                            if (op.Fragment.Hidden != hide)
                            {
                                op.Fragment.Hidden = hide;
                                if (op.Fragment.View != null)
                                {
                                    op.Fragment.View.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
                                }

                                op.Fragment.OnHiddenChanged(hide);
                            }

                            break;
                    }
                }
            }
            finally
            {
                _executing = false;
            }
        }

        private void Add(Fragment fragment)
        {
            if (_added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException($"Fragment already added: {fragment}");
            }

            if (fragment.Manager != null && fragment.Manager != this)
            {
                throw new Java.Lang.IllegalStateException($"Fragment {fragment} is already attached to a FragmentManager.");
            }

            fragment.Manager = this;
            fragment.Removing = false;
            _added.Add(fragment);
            MoveToState(fragment, _state);
        }

        private void Remove(Fragment fragment)
        {
            if (!_added.Remove(fragment))
            {
                return;
            }

            fragment.Removing = true;
            MoveToState(fragment, Fragment.Initializing);
        }

        internal void DispatchCreate() => MoveTo(Fragment.Created);

        internal void DispatchActivityCreated() => MoveTo(Fragment.ViewCreated);

        internal void DispatchStart()
        {
            IsStateSaved = false;
            MoveTo(Fragment.Started);
        }

        internal void DispatchResume() => MoveTo(Fragment.Resumed);

        internal void DispatchPause() => MoveTo(Fragment.Started);

        internal void DispatchStop()
        {
            IsStateSaved = true;
            MoveTo(Fragment.ViewCreated);
        }

        internal void DispatchDestroyView() => MoveTo(Fragment.Created);

        internal void DispatchDestroy()
        {
            MoveTo(Fragment.Initializing);
            IsDestroyed = true;
            _pending.Clear();
        }

        internal void NoteStateNotSaved() => IsStateSaved = false;

        internal void DispatchLowMemory()
        {
            foreach (var fragment in _added.ToList())
            {
                fragment.OnLowMemory();
                fragment.ChildManagerIfAny?.DispatchLowMemory();
            }
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            var show = false;
            foreach (var fragment in _added.Where(f => f.State >= Fragment.Created && !f.Hidden).ToList())
            {
                if (fragment.HasOptionsMenu)
                {
                    fragment.OnCreateOptionsMenu(menu, inflater);
                    show = true;
                }

                show |= fragment.ChildManagerIfAny?.DispatchCreateOptionsMenu(menu, inflater) ?? false;
            }

            return show;
        }

        internal bool DispatchPrepareOptionsMenu(IMenu menu)
        {
            var show = false;
            foreach (var fragment in _added.Where(f => f.State >= Fragment.Created && !f.Hidden).ToList())
            {
                if (fragment.HasOptionsMenu)
                {
                    fragment.OnPrepareOptionsMenu(menu);
                    show = true;
                }

                show |= fragment.ChildManagerIfAny?.DispatchPrepareOptionsMenu(menu) ?? false;
            }

            return show;
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
            => _added.Where(f => f.State >= Fragment.Created && !f.Hidden).ToList()
                .Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item) || (f.ChildManagerIfAny?.DispatchOptionsItemSelected(item) ?? false));

        private void MoveTo(int state)
        {
            if (state > _state)
            {
                ExecutePendingTransactions();
            }

            _state = state;
            foreach (var fragment in _added.ToList())
            {
                MoveToState(fragment, state);
            }
        }

        private void MoveToState(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case Fragment.Initializing:
                        f.OnAttach(Host.Context);
                        f.PerformCreate();
                        break;
                    case Fragment.Created:
                        ViewGroup? container = null;
                        if (f.ContainerId != 0)
                        {
                            container = Host.FindContainer(f.ContainerId) as ViewGroup
                                        ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{f.ContainerId:x} for fragment {f}");
                        }

                        f.PerformCreateView(container);
                        f.PerformActivityCreated();
                        break;
                    case Fragment.ViewCreated:
                        f.PerformStart();
                        break;
                    case Fragment.Started:
                        f.PerformResume();
                        break;
                }

                f.State++;
            }

            while (f.State > target)
            {
                switch (f.State)
                {
                    case Fragment.Resumed:
                        f.PerformPause();
                        break;
                    case Fragment.Started:
                        f.PerformStop();
                        break;
                    case Fragment.ViewCreated:
                        f.PerformDestroyView();
                        break;
                    case Fragment.Created:
                        f.PerformDestroy();
                        f.OnDetach();
                        if (!Host.IsChangingConfigurations)
                        {
                            StoresOf.Clear(f.Who);
                        }

                        if (f.Removing)
                        {
                            f.Manager = null;
                        }

                        break;
                }

                f.State--;
            }
        }

        internal SavedState SaveAllState()
        {
            IsStateSaved = true;
            ExecutePendingTransactions();
            return new SavedState(_added.Select(f => new SavedFragment(
                f.GetType(), f.Who, f.ContainerId, f.Tag, f.Hidden, f.Arguments, f.PerformSaveInstanceState(), f.ChildManagerIfAny?.SaveAllState())).ToList());
        }

        internal void RestoreAllState(SavedState state)
        {
            foreach (var saved in state.Fragments)
            {
                // A fragment type without a public parameterless constructor makes
                // Activator.CreateInstance throw MissingMethodException here, where AndroidX
                // throws Fragment.InstantiationException.
                var fragment = (Fragment)(Activator.CreateInstance(saved.Type)
                                          ?? throw new InvalidOperationException($"Unable to instantiate fragment {saved.Type}: make sure class name exists and has an empty public constructor"));
                fragment.Who = saved.Who;
                fragment.ContainerId = saved.ContainerId;
                fragment.Tag = saved.Tag;
                fragment.Hidden = saved.Hidden;
                fragment.Arguments = saved.Arguments;
                fragment.SavedFragmentState = saved.State;
                fragment.SavedChildState = saved.Children;
                fragment.Manager = this;
                _added.Add(fragment);
            }
        }

        internal interface IHost
        {
            Context Context { get; }
            FragmentActivity? Activity { get; }
            Fragment? Parent { get; }
            bool IsChangingConfigurations { get; }
            View? FindContainer(int id);
            Stores GetStores();
        }

        internal sealed record SavedFragment(Type Type, string Who, int ContainerId, string? Tag, bool Hidden, Bundle? Arguments, Bundle State, SavedState? Children);

        internal sealed record SavedState(List<SavedFragment> Fragments);

        /// <summary>The fragments' ViewModelStores, kept across re-creation (AndroidX's FragmentManagerViewModel).</summary>
        internal sealed class Stores : ViewModel
        {
            private readonly Dictionary<string, ViewModelStore> _stores = new();
            private readonly Dictionary<string, Stores> _children = new();

            public ViewModelStore StoreFor(string who)
            {
                if (!_stores.TryGetValue(who, out var store))
                {
                    store = new ViewModelStore();
                    _stores[who] = store;
                }

                return store;
            }

            public Stores ChildrenFor(string who)
            {
                if (!_children.TryGetValue(who, out var children))
                {
                    children = new Stores();
                    _children[who] = children;
                }

                return children;
            }

            public void Clear(string who)
            {
                if (_children.Remove(who, out var children))
                {
                    children.OnCleared();
                }

                if (_stores.Remove(who, out var store))
                {
                    store.Clear();
                }
            }

            protected override void OnCleared()
            {
                foreach (var who in _stores.Keys.Concat(_children.Keys).Distinct().ToList())
                {
                    Clear(who);
                }
            }
        }
    }

    [Register("androidx/fragment/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        internal enum OpKind
        {
            Add,
            Replace,
            Remove,
            Show,
            Hide,
        }

        internal sealed record Op(OpKind Kind, Fragment Fragment);

        internal List<Op> Ops { get; } = new();

        public bool IsEmpty => Ops.Count == 0;

        public FragmentTransaction Add(Fragment fragment, string? tag) => Place(OpKind.Add, 0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Place(OpKind.Add, containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string? tag) => Place(OpKind.Add, containerViewId, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string? tag)
        {
            if (containerViewId == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Must use non-zero containerViewId");
            }

            return Place(OpKind.Replace, containerViewId, fragment, tag);
        }

        public FragmentTransaction Remove(Fragment fragment) => AddOp(OpKind.Remove, fragment);

        public FragmentTransaction Show(Fragment fragment) => AddOp(OpKind.Show, fragment);

        public FragmentTransaction Hide(Fragment fragment) => AddOp(OpKind.Hide, fragment);

        /// <summary>
        /// The flag is ignored. Operations always run one at a time, in the order they were added,
        /// with none of the merging or reordering AndroidX does when the flag is true.
        /// </summary>
        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        public int Commit() => CommitInternal(false);

        public int CommitAllowingStateLoss() => CommitInternal(true);

        public void CommitNow() => CommitNowInternal(false);

        public void CommitNowAllowingStateLoss() => CommitNowInternal(true);

        private int CommitInternal(bool allowStateLoss)
        {
            MarkCommitted();
            _manager.Enqueue(this, allowStateLoss);
            return -1;
        }

        private void CommitNowInternal(bool allowStateLoss)
        {
            MarkCommitted();
            _manager.RunNow(this, allowStateLoss);
        }

        private void MarkCommitted()
        {
            if (_committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }

            _committed = true;
        }

        /// <summary>
        /// Unlike AndroidX, this does not check that the fragment's class is public and not
        /// anonymous. AndroidX rejects such a fragment when it is added, because it could not be
        /// re-created from saved state; here the problem shows only when RestoreAllState tries to
        /// instantiate it.
        /// </summary>
        private FragmentTransaction Place(OpKind kind, int containerViewId, Fragment fragment, string? tag)
        {
            if (fragment.Tag != null && tag != null && fragment.Tag != tag)
            {
                throw new Java.Lang.IllegalStateException($"Can't change tag of fragment {fragment}: was {fragment.Tag} now {tag}");
            }

            if (fragment.ContainerId != 0 && containerViewId != 0 && fragment.ContainerId != containerViewId)
            {
                throw new Java.Lang.IllegalStateException($"Can't change container ID of fragment {fragment}: was {fragment.ContainerId} now {containerViewId}");
            }

            fragment.Tag = tag ?? fragment.Tag;
            if (containerViewId != 0)
            {
                fragment.ContainerId = containerViewId;
            }

            return AddOp(kind, fragment);
        }

        private FragmentTransaction AddOp(OpKind kind, Fragment fragment)
        {
            Ops.Add(new Op(kind, fragment));
            return this;
        }
    }
}
