/*
 * Gets the Java class object that corresponds to a .NET type.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using Java.Lang;

    using System;

    public static class ObjectExtensions
    {
        public static Class GetClass(this Type self)
            => Class.FromType(self);
    }
}
