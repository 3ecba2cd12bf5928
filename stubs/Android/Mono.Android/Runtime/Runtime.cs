// Stand-in for Mono.Android's binding plumbing (Android.Runtime, Java.Interop): handle ownership, [Register],
// peer members and argument values. Calls into "Java" through JniPeerMembers go to bodies registered with
// AndroidStandIn.JavaMethods, since there is no JVM to run them; JavaMethods.Calls records each call.
using System.Collections;
using Java.Interop;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string? Signature { get; set; }
        public string? Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    public static class JNIEnv
    {
        /// <summary>
        /// Hands back the object's own handle, or zero for null, where Mono.Android makes a new JNI
        /// local reference.
        /// </summary>
        public static IntPtr ToLocalJniHandle(IJavaObject? value) => value?.Handle ?? IntPtr.Zero;
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
        {
        }

        /// <summary>
        /// isInterface is ignored here.
        /// </summary>
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType, bool isInterface) : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate as given, whereas Mono.Android wraps it so that unhandled managed
        /// exceptions are caught and reported.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    /// <summary>
    /// What a Java Set looks like from .NET: a Java object that is a non-generic collection.
    /// </summary>
    public class JavaSet : Java.Lang.Object, ICollection
    {
        private readonly List<object?> _items;

        /// <summary>
        /// Items are kept in the order given, duplicates included, whereas a Java Set holds each
        /// element once.
        /// </summary>
        public JavaSet(IEnumerable items) => _items = items.Cast<object?>().ToList();

        public int Count => _items.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => _items;
        public void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name) => Name = name;

        public string? Name { get; }
    }

    public readonly struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) => Handle = handle;

        public IntPtr Handle { get; }

        public bool IsValid => Handle != IntPtr.Zero;
    }

    public readonly struct JniArgumentValue
    {
        private readonly long _integer;
        private readonly double _real;

        public JniArgumentValue(bool value) => _integer = value ? 1 : 0;
        public JniArgumentValue(int value) => _integer = value;
        public JniArgumentValue(long value) => _integer = value;
        public JniArgumentValue(float value) => _real = value;
        public JniArgumentValue(double value) => _real = value;
        public JniArgumentValue(IntPtr value) => _integer = value.ToInt64();
        public JniArgumentValue(JniObjectReference value) => _integer = value.Handle.ToInt64();
        public JniArgumentValue(IJavaPeerable? value) => _integer = value?.PeerReference.Handle.ToInt64() ?? 0;

        public bool AsBoolean => _integer != 0;
        public int AsInt32 => (int)_integer;
        public long AsInt64 => _integer;
        public float AsSingle => (float)_real;
        public double AsDouble => _real;
        public IntPtr AsHandle => new(_integer);

        /// <summary>The Java object this argument refers to, or null.</summary>
        public T? AsObject<T>() where T : class, Android.Runtime.IJavaObject
            => Java.Lang.Object.GetObject<T>(AsHandle, Android.Runtime.JniHandleOwnership.DoNotTransfer);
    }

    public sealed class JniType
    {
        internal JniType(string name)
        {
            Name = name;
            // A new handle of its own rather than a lookup of the named Java class.
            PeerReference = new JniObjectReference(Java.Lang.Object.NewHandle());
        }

        public string Name { get; }

        public JniObjectReference PeerReference { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }

        public sealed unsafe class JniInstanceMethods
        {
            private readonly JniPeerMembers _members;

            internal JniInstanceMethods(JniPeerMembers members) => _members = members;

            /// <summary>
            /// Only allocates a fresh handle; the signature, declaring type and arguments are not
            /// used here, and the constructor call happens in FinishCreateInstance.
            /// </summary>
            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
                => new(Java.Lang.Object.NewHandle());

            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
                => Call("<init>." + constructorSignature, self, parameters);

            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Call(encodedMember, self, parameters);

            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => new(Call(encodedMember, self, parameters) switch
                {
                    null => IntPtr.Zero,
                    Android.Runtime.IJavaObject o => o.Handle,
                    IntPtr p => p,
                    var other => throw new InvalidCastException($"{encodedMember} returned {other.GetType()}, not a Java object"),
                });

            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Convert.ToInt32(Call(encodedMember, self, parameters));

            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
                => Convert.ToBoolean(Call(encodedMember, self, parameters));

            private object? Call(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            {
                var args = new JniArgumentValue[AndroidStandIn.JavaMethods.ParameterTypes(encodedMember).Length];
                for (var i = 0; i < args.Length; i++)
                {
                    args[i] = parameters[i];
                }

                return AndroidStandIn.JavaMethods.Invoke(_members.JniPeerTypeName, encodedMember, self, args);
            }
        }
    }
}

namespace AndroidStandIn
{
    /// <summary>
    /// Not Android: the Java-side bodies of bound classes. A binding calls "name.(sig)" on a Java class through
    /// JniPeerMembers; the call is recorded in <see cref="Calls"/> and the body registered here for that class and
    /// member runs instead of Java code. A call with no body throws, so a missing piece shows up instead of doing
    /// nothing.
    /// </summary>
    public static class JavaMethods
    {
        private static readonly Dictionary<(string, string), Func<IJavaPeerable, JniArgumentValue[], object?>> Bodies = new();
        private static readonly List<JavaCall> CallList = new();

        static JavaMethods() => CircleIndicatorJava.Register();

        /// <summary>Every call that reached the Java side, in order.</summary>
        public static IReadOnlyList<JavaCall> Calls
        {
            get
            {
                lock (CallList)
                {
                    return CallList.ToList();
                }
            }
        }

        public static void Register(string jniClass, string encodedMember, Func<IJavaPeerable, JniArgumentValue[], object?> body)
        {
            lock (Bodies)
            {
                Bodies[(jniClass, encodedMember)] = body;
            }
        }

        internal static object? Invoke(string jniClass, string encodedMember, IJavaPeerable self, JniArgumentValue[] args)
        {
            var types = ParameterTypes(encodedMember);
            var call = new JavaCall(jniClass, encodedMember, self, args.Select((a, i) => types[i] switch
            {
                'Z' => a.AsBoolean,
                'J' => a.AsInt64,
                'F' => a.AsSingle,
                'D' => a.AsDouble,
                'L' => (object?)a.AsObject<Android.Runtime.IJavaObject>(),
                _ => a.AsInt32,
            }).ToArray());
            lock (CallList)
            {
                CallList.Add(call);
            }

            var isConstructor = encodedMember.StartsWith("<init>.", StringComparison.Ordinal);
            if (isConstructor && self is Android.Views.View view && types.StartsWith('L'))
            {
                // Every Java view constructor begins in View's, which keeps the context and reads the attributes.
                view.Construct(call.Arguments[0] as Android.Content.Context, call.Arguments.ElementAtOrDefault(1) as Android.Util.IAttributeSet);
            }

            Func<IJavaPeerable, JniArgumentValue[], object?>? body;
            lock (Bodies)
            {
                Bodies.TryGetValue((jniClass, encodedMember), out body);
            }

            if (body == null)
            {
                return isConstructor ? null : throw new Java.Lang.UnsupportedOperationException($"No Java body for {jniClass}.{encodedMember}");
            }

            return body(self, args);
        }

        /// <summary>The parameter types of a JNI signature such as "name.(I[ILjava/lang/String;)V" ("ILL").</summary>
        internal static string ParameterTypes(string encodedMember)
        {
            var start = encodedMember.IndexOf('(');
            var end = encodedMember.IndexOf(')');
            var types = new System.Text.StringBuilder();
            for (var i = start + 1; start >= 0 && i < end; i++)
            {
                var c = encodedMember[i];
                if (c == '[')
                {
                    while (encodedMember[++i] == '[')
                    {
                    }

                    c = 'L';
                }

                if (encodedMember[i] == 'L')
                {
                    i = encodedMember.IndexOf(';', i);
                }

                types.Append(c);
            }

            return types.ToString();
        }
    }

    /// <summary>Not Android: one call that reached the Java side, with its arguments as .NET values or Java objects.</summary>
    public sealed record JavaCall(string JavaClass, string Member, IJavaPeerable Self, IReadOnlyList<object?> Arguments)
    {
        public override string ToString() => $"{JavaClass} {Member.Replace(".(", "(")} [{string.Join(", ", Arguments.Select(a => a switch
        {
            null => "null",
            Java.Lang.Object o and not Java.Lang.String => Java.Lang.Class.FromType(o.GetType()).Name,
            _ => a.ToString(),
        }))}]";
    }
}
