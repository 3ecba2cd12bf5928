// Stands in for ReactiveUI.Fody (ReactiveUI.Fody.Helpers.ReactiveAttribute).
namespace ReactiveUI.Fody.Helpers;

/// <summary>Marks an auto-property whose setter the weaver turns into RaiseAndSetIfChanged.</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ReactiveAttribute : Attribute
{
}
