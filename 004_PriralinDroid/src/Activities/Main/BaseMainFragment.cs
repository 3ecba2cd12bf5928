using Tormelia.Droid.Extended;

namespace Priralin.Droid.Activities.Main;

/// <summary>
/// A fragment of the main screen; MainActivity hands it its view model.
/// </summary>
public abstract class BaseMainFragment<TViewModel> : BaseFragment<TViewModel> where TViewModel : class
{
}
