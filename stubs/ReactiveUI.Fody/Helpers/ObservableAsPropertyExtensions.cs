// Stands in for ReactiveUI.Fody (ReactiveUI.Fody.Helpers.ObservableAsPropertyExtensions).
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers;

public static class ObservableAsPropertyExtensions
{
    /// <summary>
    /// Creates the helper with ReactiveUI's ToProperty and stores it in the "$Name" field the weaver
    /// adds for an [ObservableAsProperty] property; the woven getter reads the helper's value.
    /// </summary>
    public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
        this IObservable<TRet> item,
        TObj source,
        Expression<Func<TObj, TRet>> property,
        TRet initialValue = default!,
        bool deferSubscription = false,
        IScheduler? scheduler = null)
        where TObj : ReactiveObject
    {
        var member = property.Body.GetMemberInfo()
            ?? throw new ArgumentException("Expression must name a property.", nameof(property));
        var fieldName = "$" + member.Name;
        var field = member.DeclaringType!.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic)
            ?? throw new InvalidOperationException(
                $"{member.DeclaringType.Name}.{member.Name} has no woven field {fieldName}; is it marked [ObservableAsProperty] and is the weaver running?");

        // Created deferred and connected only once the field is set, so change notifications
        // raised during the first (synchronous) values already read the helper through the getter.
        var result = item.ToProperty(source, property, initialValue, deferSubscription: true, scheduler);
        field.SetValue(source, result);
        if (!deferSubscription)
        {
            _ = result.Value;
        }

        return result;
    }
}
