/*
 * Record holding an optional name, value and an optional parameterless ReactiveUI command.
 */
using System.Reactive;
using ReactiveUI;

namespace Priralin.Core.ViewModels.Resources;

public record ResourceDetailItem
{
    public string? Name { get; init; }

    public string? Value { get; init; }

    /// <summary>
    /// May be null; takes and returns Unit, carrying no data.
    /// </summary>
    public ReactiveCommand<Unit, Unit>? Open { get; init; }
}
