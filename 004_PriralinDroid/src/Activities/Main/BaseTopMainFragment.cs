using Android.OS;
using Android.Views;

namespace Priralin.Droid.Activities.Main;

/// <summary>
/// A panel shown in the main screen's top container; its view is the layout <see cref="LayoutId"/>.
/// </summary>
public abstract class BaseTopMainFragment<TViewModel> : BaseMainFragment<TViewModel> where TViewModel : class
{
    protected abstract int LayoutId { get; }

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState) =>
        inflater.Inflate(LayoutId, container, false);
}
