/*
 * Immutable record that bundles a name, a ResourceType and a ReactiveUI command that takes and
 * returns Unit.
 */
using ReactiveUI;
using System.Reactive;

namespace Priralin.Core.ViewModels.Resources;

public record ResourceItemQuickActionViewModel(string Name, ResourceType Type, ReactiveCommand<Unit, Unit> Open);
