/*
 * Ties a loading indicator to a view model's IsBusy flag: the indicator is visible while busy and
 * hidden otherwise. An optional touch-request view is made clickable while busy. The subscription
 * lives in the caller's CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;
using Priralin.Core.ViewModels;
using ReactiveUI;

namespace Priralin.Droid.Util;

public class LoadingViewHelper
{
    private readonly View _loadingView;
    private readonly View? _touchRequestView;

    public LoadingViewHelper(View loadingView, View? touchRequestView = null)
    {
        _loadingView = loadingView;
        _loadingView.Visibility = ViewStates.Gone;
        _touchRequestView = touchRequestView;
    }

    public void SetupReactiveSubscriptions(BaseViewModel viewModel, CompositeDisposable disp)
    {
        // The value WhenAnyValue emits on subscribe is applied too, so a view model that is
        // already busy shows the loading view at once.
        viewModel.WhenAnyValue(vm => vm.IsBusy)
            .Subscribe(isBusy =>
            {
                _loadingView.Visibility = isBusy ? ViewStates.Visible : ViewStates.Gone;
                // A clickable view consumes the touches it receives, so while busy, taps on this
                // view go no further.
                if (_touchRequestView != null)
                    _touchRequestView.Clickable = isBusy;
            }, ex =>
            {
                // An error in the stream falls back to the idle state, hiding the indicator and
                // releasing touches.
                _loadingView.Visibility = ViewStates.Gone;
                if (_touchRequestView != null)
                    _touchRequestView.Clickable = false;
            })
            .DisposeWith(disp);
    }
}
