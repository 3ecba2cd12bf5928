namespace Tormelia.Core.Extended.ViewModels;

public enum LifecycleState
{
    NotInitialized,
    Created,
    Destroyed
}

/// <summary>
/// A view model whose create and destroy follow the screen that shows it.
/// </summary>
public interface ILifecycleView
{
    LifecycleState CurrentState { get; }
    void OnCreateSetup();
    void OnDestroySetup();
}
