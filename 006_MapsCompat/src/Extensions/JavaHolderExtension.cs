/*
 * Lets any .NET object pass through APIs that take Java.Lang.Object. ToJavaObject returns Java
 * objects unchanged and wraps everything else in a private holder. ToNetObjectRequired converts
 * back and throws InvalidOperationException whenever the conversion yields null.
 */
using System;
using Java.Lang;
using Object = Java.Lang.Object;

namespace MapsCompat.Extensions
{
    internal static partial class JavaHolderExtension
    {
        private class JavaHolder : Object
        {
            public readonly object Instance;

            public JavaHolder(object instance)
            {
                Instance = instance;
            }

            /// <summary>
            /// Hash and equality follow the wrapped instance, so two holders around equal .NET
            /// objects behave as the same key.
            /// </summary>
            public override int GetHashCode()
            {
                return Instance.GetHashCode();
            }

            public override bool Equals(Object obj)
            {
                if (obj is JavaHolder holder) 
                    return holder.Instance.Equals(Instance);
                // Anything that is not a holder falls back to the base Java equality.
                return base.Equals(obj);
            }
        }

        public static T ToNetObjectRequired<T>(this Object self)
        {
            return self.ToNetObject<T>() ?? throw new InvalidOperationException($"Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");
        }

        /// <summary>Attempt to reuse provided object to avoid wrapping .NET object.</summary>
        public static Object ToJavaObject(this object self)
        {
            if (self is Object jObject) return jObject;
            return new JavaHolder(self);
        }
    }
}
