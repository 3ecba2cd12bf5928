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
        // Skip(1) drops the value WhenAnyValue emits on subscribe, so the view stays Gone, as set
        // in the constructor, until IsBusy actually changes.
        viewModel.WhenAnyValue(vm => vm.IsBusy)
            .Skip(1)
            .Subscribe(isBusy =>
            {
                _loadingView.Visibility = isBusy ? ViewStates.Visible : ViewStates.Gone;
                // While busy, the optional touch view is made clickable, so it takes taps above
                // the content; it is released again when idle.
                if (_touchRequestView != null)
                    _touchRequestView.Clickable = isBusy;
            }, ex =>
            {
                _loadingView.Visibility = ViewStates.Gone;
                if (_touchRequestView != null)
                    _touchRequestView.Clickable = false;
            })
            .DisposeWith(disp);
    }
}
