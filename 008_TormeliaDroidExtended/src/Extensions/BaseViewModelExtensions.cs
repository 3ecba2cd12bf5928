/*
 * Maps an AndroidX lifecycle state onto a lifecycle view's setup calls, running create setup while
 * the view is below Created and destroy setup once it has been set up and is not yet destroyed.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using AndroidX.Lifecycle;

    using Tormelia.Core.Extended.ViewModels;

    public static class BaseViewModelExtensions
    {
        public static void UpdateViewModelLifecycle(this ILifecycleView self, Lifecycle.State state)
        {
            // True for every state except Destroyed, so Initialized, Created, Started and Resumed
            // all lead to create setup.
            if (state.IsAtLeast(Lifecycle.State.Initialized) || state.IsAtLeast(Lifecycle.State.Created))
            {
                if (self.CurrentState < LifecycleState.Created)
                {
                    self.OnCreateSetup();
                }
            }

            if (state == Lifecycle.State.Destroyed)
            {
                // Skips destroy setup when the view was never set up or is already destroyed.
                if (self.CurrentState != LifecycleState.NotInitialized && self.CurrentState != LifecycleState.Destroyed)
                {
                    self.OnDestroySetup();
                }
            }
        }
    }
}
