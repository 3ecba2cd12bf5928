using Android.Content;
using Android.OS;
using AndroidX.Lifecycle;
using Priralin.Droid.Activities.Main;
using Priralin.Droid.Navigation;
using Tormelia.Core.Extended.ViewModels;

namespace Priralin.Droid.Activities;

/// <summary>
/// A screen of the app. It takes the view model the navigation service handed over for it, if any;
/// otherwise the Tormelia base resolves one.
/// </summary>
public abstract class BaseActivity<TViewModel> : Tormelia.Droid.Extended.BaseActivity<TViewModel>
    where TViewModel : class
{
    /// <summary>
    /// A screen keeps its view model in its own store, which ends it when the screen is finished, so the next
    /// opening builds one from the current state; MainActivity's stays in the application's, as long as the process.
    /// </summary>
    protected override IViewModelStoreOwner ViewModelStoreOwner => this is MainActivity ? base.ViewModelStoreOwner : this;

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        ViewModel ??= NavigationService.GetViewModel(Intent) as TViewModel;
        base.OnCreate(savedInstanceState);
    }

    /// <summary>
    /// A handed-over view model belongs to this screen alone, so it ends when the screen is finished;
    /// a result view model then hands back its result.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (IsFinishing && NavigationService.ReleaseViewModel(Intent) is ILifecycleView viewModel)
        {
            viewModel.OnDestroySetup();
        }
    }

    protected static float PxFromDp(Context context, int dp) => dp * context.Resources!.DisplayMetrics!.Density;
}
