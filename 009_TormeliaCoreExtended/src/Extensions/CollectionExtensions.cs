/*
 * Small helpers for comparing two sequences with or without order, Base64-encoding a string's
 * UTF-8 bytes, and swapping a dependency-injection registration.
 */
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Tormelia.Core.Extended.Extensions;

public static class CollectionExtensions
{
    /// <summary>
    /// Same items; with <paramref name="checkOrder"/> false, in any order.
    /// </summary>
    public static bool AreListEquals<T>(this IEnumerable<T>? self, IEnumerable<T>? other, bool checkOrder = true)
    {
        // The same reference, including both null, counts as equal.
        if (ReferenceEquals(self, other))
        {
            return true;
        }

        if (self is null || other is null)
        {
            return false;
        }

        if (checkOrder)
        {
            return self.SequenceEqual(other);
        }

        // Copies both so right can be consumed: each left item removes one equal item from right,
        // so duplicates must match in count. For example, [1,1,2] against [1,2,2] fails at the
        // second 1.
        var left = self.ToList();
        var right = other.ToList();
        return left.Count == right.Count && left.All(item => right.Remove(item));
    }

    public static string ToBase64(this string self)
    {
        // A null string throws from GetBytes.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(self));
    }

    /// <summary>
    /// Drops every earlier registration of <typeparamref name="TService"/> and adds this one.
    /// </summary>
    public static IServiceCollection ReplaceService<TService>(this IServiceCollection services,
        Func<IServiceProvider, TService> factory, ServiceLifetime lifetime) where TService : class
    {
        // Removing first means resolving TService returns this factory and not an earlier
        // registration.
        services.RemoveAll<TService>();
        services.Add(new ServiceDescriptor(typeof(TService), factory, lifetime));
        return services;
    }
}
