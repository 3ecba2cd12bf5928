using Object = Java.Lang.Object;

namespace MapsCompat.Extensions
{
    internal static partial class JavaHolderExtension
    {
        /// <summary>
        /// Undoes ToJavaObject: a holder gives back what it holds, a Java object that is already a T is returned
        /// as it is, and null (or anything else) gives default.
        /// </summary>
        public static T? ToNetObject<T>(this Object? self)
        {
            return self switch
            {
                JavaHolder holder => (T)holder.Instance,
                T value => value,
                _ => default,
            };
        }
    }
}
