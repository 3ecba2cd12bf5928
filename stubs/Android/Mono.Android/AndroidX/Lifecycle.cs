// Stand-in for AndroidX.Lifecycle: Lifecycle with its State and Event, LifecycleRegistry (observers are brought
// to the owner's state event by event; annotated observers get their [Lifecycle.Event.OnXxx] methods called,
// as Java's reflective dispatch does), ViewModel and ViewModelStore. ViewModelStore keeps its get/put/keys
// non-public under their Java names, so the project's Java-reflection access finds them.
using System.Reflection;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : IJavaObject
    {
    }

    public interface ILifecycleEventObserver : ILifecycleObserver
    {
        void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e);
    }

    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    public interface IViewModelStoreOwner : IJavaObject
    {
        ViewModelStore ViewModelStore { get; }
    }

    [Register("androidx/lifecycle/Lifecycle", DoNotGenerateAcw = true)]
    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }

        public abstract void AddObserver(ILifecycleObserver observer);

        public abstract void RemoveObserver(ILifecycleObserver observer);

        [Register("androidx/lifecycle/Lifecycle$State", DoNotGenerateAcw = true)]
        public sealed class State : Java.Lang.Object
        {
            private readonly string _name;

            private State(string name, int ordinal)
            {
                _name = name;
                Ordinal = ordinal;
            }

            public static State Destroyed { get; } = new("DESTROYED", 0);
            public static State Initialized { get; } = new("INITIALIZED", 1);
            public static State Created { get; } = new("CREATED", 2);
            public static State Started { get; } = new("STARTED", 3);
            public static State Resumed { get; } = new("RESUMED", 4);

            internal int Ordinal { get; }

            public bool IsAtLeast(State state) => Ordinal >= state.Ordinal;

            public override string ToString() => _name;
        }

        [Register("androidx/lifecycle/Lifecycle$Event", DoNotGenerateAcw = true)]
        public sealed class Event : Java.Lang.Object
        {
            private readonly string _name;

            private Event(string name, Func<State> target)
            {
                _name = name;
                _target = target;
            }

            private readonly Func<State> _target;

            public static Event OnCreate { get; } = new("ON_CREATE", () => State.Created);
            public static Event OnStart { get; } = new("ON_START", () => State.Started);
            public static Event OnResume { get; } = new("ON_RESUME", () => State.Resumed);
            public static Event OnPause { get; } = new("ON_PAUSE", () => State.Started);
            public static Event OnStop { get; } = new("ON_STOP", () => State.Created);
            public static Event OnDestroy { get; } = new("ON_DESTROY", () => State.Destroyed);
            public static Event OnAny { get; } = new("ON_ANY", () => throw new Java.Lang.IllegalArgumentException("ON_ANY has no target state"));

            public State TargetState => _target();

            /// <summary>
            /// UpFrom gives OnCreate for Destroyed in this stub, while AndroidX's upFrom gives null
            /// for Destroyed, as it does for Resumed.
            /// </summary>
            public static Event? UpFrom(State state)
                => state == State.Initialized || state == State.Destroyed ? OnCreate : state == State.Created ? OnStart : state == State.Started ? OnResume : null;

            public static Event? DownFrom(State state)
                => state == State.Created ? OnDestroy : state == State.Started ? OnStop : state == State.Resumed ? OnPause : null;

            public override string ToString() => _name;

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnCreateAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStartAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnResumeAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnPauseAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStopAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnDestroyAttribute : Attribute
            {
            }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnAnyAttribute : Attribute
            {
            }
        }
    }

    [Register("androidx/lifecycle/LifecycleRegistry", DoNotGenerateAcw = true)]
    public class LifecycleRegistry : Lifecycle
    {
        private readonly ILifecycleOwner _owner;
        private readonly List<ObserverWithState> _observers = new();
        private State _state = State.Initialized;

        public LifecycleRegistry(ILifecycleOwner provider) => _owner = provider;

        public override State CurrentState => _state;

        public void SetCurrentState(State state) => MoveToState(state);

        public void HandleLifecycleEvent(Event e) => MoveToState(e.TargetState);

        public override void AddObserver(ILifecycleObserver observer)
        {
            if (_observers.Any(o => ReferenceEquals(o.Observer, observer)))
            {
                return;
            }

            var entry = new ObserverWithState(observer, _state == State.Destroyed ? State.Destroyed : State.Initialized);
            _observers.Add(entry);
            Sync(entry);
        }

        public override void RemoveObserver(ILifecycleObserver observer) => _observers.RemoveAll(o => ReferenceEquals(o.Observer, observer));

        /// <summary>
        /// No main-thread check is made in this stub, while AndroidX's LifecycleRegistry throws
        /// IllegalStateException when its state is changed off the main thread.
        /// </summary>
        private void MoveToState(State next)
        {
            if (_state == next)
            {
                return;
            }

            _state = next;
            foreach (var entry in _observers.ToList())
            {
                if (_observers.Contains(entry))
                {
                    Sync(entry);
                }
            }
        }

        private void Sync(ObserverWithState entry)
        {
            while (entry.State.Ordinal != _state.Ordinal && _observers.Contains(entry))
            {
                var e = entry.State.Ordinal < _state.Ordinal ? Event.UpFrom(entry.State) : Event.DownFrom(entry.State);
                // A missing event ends the walk quietly here and leaves the observer at its state,
                // while AndroidX's LifecycleRegistry throws IllegalStateException when there is no
                // event up or down from an observer's state.
                if (e == null)
                {
                    return;
                }

                entry.State = e.TargetState;
                Dispatch(entry.Observer, e);
            }
        }

        private void Dispatch(ILifecycleObserver observer, Event e)
        {
            if (observer is ILifecycleEventObserver eventObserver)
            {
                eventObserver.OnStateChanged(_owner, e);
                return;
            }

            foreach (var method in observer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var target = EventOf(method);
                if (target == null || target != e && target != Event.OnAny)
                {
                    continue;
                }

                var parameters = method.GetParameters().Length;
                method.Invoke(observer, parameters switch
                {
                    0 => [],
                    1 => [_owner],
                    _ => [_owner, e],
                });
            }
        }

        private static Event? EventOf(MethodInfo method)
        {
            foreach (var attribute in method.GetCustomAttributes(false))
            {
                switch (attribute)
                {
                    case Event.OnCreateAttribute: return Event.OnCreate;
                    case Event.OnStartAttribute: return Event.OnStart;
                    case Event.OnResumeAttribute: return Event.OnResume;
                    case Event.OnPauseAttribute: return Event.OnPause;
                    case Event.OnStopAttribute: return Event.OnStop;
                    case Event.OnDestroyAttribute: return Event.OnDestroy;
                    case Event.OnAnyAttribute: return Event.OnAny;
                }
            }

            return null;
        }

        private sealed class ObserverWithState
        {
            public ObserverWithState(ILifecycleObserver observer, State state)
            {
                Observer = observer;
                State = state;
            }

            public ILifecycleObserver Observer { get; }

            public State State { get; set; }
        }
    }

    [Register("androidx/lifecycle/ViewModel", DoNotGenerateAcw = true)]
    public abstract class ViewModel : Java.Lang.Object
    {
        protected ViewModel()
        {
        }

        protected ViewModel(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected virtual void OnCleared()
        {
        }

        internal void Clear() => OnCleared();
    }

    [Register("androidx/lifecycle/ViewModelStore", DoNotGenerateAcw = true)]
    public class ViewModelStore : Java.Lang.Object
    {
        private readonly Dictionary<string, ViewModel> _map = new();

        public ViewModelStore()
        {
        }

        [Register("put", "(Ljava/lang/String;Landroidx/lifecycle/ViewModel;)V", "")]
        internal void Put(string key, ViewModel viewModel)
        {
            if (_map.TryGetValue(key, out var old) && !ReferenceEquals(old, viewModel))
            {
                old.Clear();
            }

            _map[key] = viewModel;
        }

        [Register("get", "(Ljava/lang/String;)Landroidx/lifecycle/ViewModel;", "")]
        internal ViewModel? Get(string key) => _map.GetValueOrDefault(key);

        [Register("keys", "()Ljava/util/Set;", "")]
        internal Java.Lang.Object Keys() => new JavaSet(_map.Keys.ToList());

        public void Clear()
        {
            foreach (var viewModel in _map.Values.ToList())
            {
                viewModel.Clear();
            }

            _map.Clear();
        }
    }
}
