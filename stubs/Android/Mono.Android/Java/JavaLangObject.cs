// Stand-in for Mono.Android's Java.Lang.Object and the small Java.Lang types the project uses (String, Class,
// Reflect.Method, Runnable, exceptions). There is no JVM: a "handle" is a process-unique number that maps back to
// its managed peer (GetObject), and Java reflection is answered from the [Register] names on stand-in members.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        private static long _lastHandle;
        private static readonly ConcurrentDictionary<IntPtr, Object> Peers = new();
        private static readonly JniPeerMembers ObjectMembers = new XAPeerMembers("java/lang/Object", typeof(Object));

        private IntPtr _handle;

        public Object()
        {
            SetHandle(NewHandle(), JniHandleOwnership.TransferLocalRef);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
            {
                SetHandle(handle, transfer);
            }
        }

        public IntPtr Handle => _handle;

        public JniObjectReference PeerReference => new(_handle);

        public virtual JniPeerMembers JniPeerMembers => ObjectMembers;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => GetType();

        private bool _disposed;

        internal static IntPtr NewHandle() => new(Interlocked.Increment(ref _lastHandle) << 4);

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            if (_handle != IntPtr.Zero)
            {
                Peers.TryRemove(_handle, out _);
            }

            _handle = value;
            if (value != IntPtr.Zero)
            {
                Peers[value] = this;
            }
        }

        /// <summary>
        /// A handle with no registered peer gives null here, whereas Mono.Android makes a new
        /// managed peer for a live Java reference it has not seen before.
        /// </summary>
        public static T? GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => GetObject<T>(IntPtr.Zero, handle, transfer);

        public static T? GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero || !Peers.TryGetValue(handle, out var peer))
            {
                return null;
            }

            return peer as T ?? throw new InvalidCastException($"The Java object {handle} is a {peer.GetType()}, not a {typeof(T)}.");
        }

        public virtual bool Equals(Object? obj) => ReferenceEquals(this, obj);

        public override bool Equals(object? obj) => obj is Object other && Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This gives the .NET type's full name, whereas Mono.Android returns the Java object's
        /// toString(), which for a plain object names the Java class.
        /// </summary>
        public override string ToString() => $"{GetType().FullName}@{GetHashCode():x}";

        public static implicit operator Object(string value) => new String(value);

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(long value) => new Long(value);

        public static implicit operator Object(double value) => new Double(value);

        public static implicit operator Object(bool value) => new Boolean(value);

        /// <summary>Not Android API: the .NET value of a boxed Java value (String, Integer, Long, Double, Boolean).</summary>
        internal static object? ToManaged(Object? value) => value switch
        {
            String s => (object)s.ToString(),
            Integer i => i.Value,
            Long l => l.Value,
            Double d => d.Value,
            Boolean b => b.Value,
            _ => value,
        };

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            _disposed = true;
            SetHandle(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        }
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    public sealed class String : Object, ICharSequence, IComparable<String>
    {
        private readonly string _value;

        public String(string value) => _value = value ?? throw new NullPointerException();

        public int Length() => _value.Length;

        public char CharAt(int index) => _value[index];

        public override bool Equals(Object? obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value;

        public int CompareTo(String? other) => string.CompareOrdinal(_value, other?._value);

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action? _handler;

        public Runnable()
        {
        }

        public Runnable(Action handler) => _handler = handler;

        public virtual void Run() => _handler?.Invoke();
    }

    /// <summary>
    /// A Java class stands for a managed type. Declared methods are the members that carry a [Register] Java name,
    /// so reflective callers find the same non-public methods that the Java class has.
    /// </summary>
    public sealed class Class : Object
    {
        private static readonly ConcurrentDictionary<Type, Class> Classes = new();

        private Class(Type type) => Type = type;

        internal Type Type { get; }

        public string Name => Type.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.') ?? Type.FullName!;

        public static Class FromType(Type type) => Classes.GetOrAdd(type, t => new Class(t));

        public Reflect.Method GetDeclaredMethod(string name, params Class[]? parameterTypes)
        {
            parameterTypes ??= [];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var method in Type.GetMethods(flags))
            {
                var register = method.GetCustomAttribute<RegisterAttribute>(false);
                if (register?.Name != name)
                {
                    continue;
                }

                var parameters = method.GetParameters();
                if (parameters.Length == parameterTypes.Length
                    && parameters.Select((p, i) => Reflect.Method.JavaTypeOf(p.ParameterType) == parameterTypes[i].Type).All(x => x))
                {
                    return new Reflect.Method(method);
                }
            }

            throw new NoSuchMethodException($"{Name}.{name}({string.Join(", ", parameterTypes.Select(p => p.Name))})");
        }

        public override string ToString() => (Type.IsInterface ? "interface " : "class ") + Name;
    }

    public class Throwable : System.Exception, IJavaObject
    {
        private readonly IntPtr _handle = Object.NewHandle();

        public Throwable()
        {
        }

        public Throwable(string? message) : base(message)
        {
        }

        public Throwable(string? message, System.Exception? cause) : base(message, cause)
        {
        }

        public IntPtr Handle => _handle;

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string? message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string? message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string? message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string? message) : base(message)
        {
        }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException()
        {
        }

        public NullPointerException(string? message) : base(message)
        {
        }
    }

    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException(string? message) : base(message)
        {
        }
    }

    public class ReflectiveOperationException : Exception
    {
        public ReflectiveOperationException(string? message) : base(message)
        {
        }
    }

    public class NoSuchMethodException : ReflectiveOperationException
    {
        public NoSuchMethodException(string? message) : base(message)
        {
        }
    }

    public class IllegalAccessException : ReflectiveOperationException
    {
        public IllegalAccessException(string? message) : base(message)
        {
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        private readonly MethodInfo _method;

        internal Method(MethodInfo method) => _method = method;

        public string Name => _method.GetCustomAttribute<RegisterAttribute>(false)!.Name;

        /// <summary>
        /// Like Java: a method that is not public can only be invoked once this is set.
        /// </summary>
        public bool Accessible { get; set; }

        public Java.Lang.Object? Invoke(Java.Lang.Object? receiver, params Java.Lang.Object?[]? args)
        {
            if (!_method.IsPublic && !Accessible)
            {
                throw new IllegalAccessException($"{Name} is not accessible");
            }

            if (!_method.IsStatic && receiver == null)
            {
                throw new NullPointerException($"null receiver for {Name}");
            }

            args ??= [];
            var parameters = _method.GetParameters();
            if (parameters.Length != args.Length)
            {
                throw new IllegalArgumentException($"{Name} takes {parameters.Length} arguments, not {args.Length}");
            }

            var managedArgs = args.Select((a, i) => ToManaged(a, parameters[i].ParameterType)).ToArray();
            // An exception from the invoked method is rethrown as itself with its stack trace
            // kept, whereas Java's Method.invoke wraps it in InvocationTargetException.
            try
            {
                return ToJava(_method.Invoke(_method.IsStatic ? null : receiver, managedArgs));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static Type JavaTypeOf(Type managed) => managed == typeof(string) ? typeof(Java.Lang.String) : managed;

        /// <summary>
        /// Only a string parameter gets a converted argument; Java's Method.invoke also unboxes
        /// Integer, Long, Double and Boolean for primitive parameters, which this does not.
        /// </summary>
        private static object? ToManaged(Java.Lang.Object? value, Type parameterType)
            => parameterType == typeof(string) ? value?.ToString() : (object?)value;

        /// <summary>
        /// Only null, string and Java objects convert back, so an int or bool result throws
        /// InvalidCastException here, while Java's Method.invoke boxes a primitive result.
        /// </summary>
        private static Java.Lang.Object? ToJava(object? value) => value switch
        {
            null => null,
            string s => new Java.Lang.String(s),
            Java.Lang.Object o => o,
            _ => throw new InvalidCastException($"{value.GetType()} is not a Java object"),
        };
    }
}
