using Priralin.Core.ViewModels.Main;

namespace Priralin.Droid.Activities.Main;

/// <summary>
/// A fragment that is always on the main screen and follows its state.
/// </summary>
public interface IMainFragment
{
    void UpdateUIState(MainUIState uiState, MainViewModel mainViewModel);
}
