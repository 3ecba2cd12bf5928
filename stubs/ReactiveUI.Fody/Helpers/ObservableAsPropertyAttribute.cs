// Stands in for ReactiveUI.Fody (ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute).
namespace ReactiveUI.Fody.Helpers;

/// <summary>Marks a get-only auto-property (or its getter) that the weaver backs with an ObservableAsPropertyHelper.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
public sealed class ObservableAsPropertyAttribute : Attribute
{
}
