using Android.Views;
using AndroidStandIn;
using AndroidX.Fragment.App;
using ReactiveUI;
using Splat;
using Tormelia.Droid.Extended.Extensions;
using Tormelia.Droid.Extended.RxPlatformExtensions;
using Xunit;
using State = AndroidX.Lifecycle.Lifecycle.State;

namespace Priralin.Droid.Tests;

public class ActivityTests : IDisposable
{
    public void Dispose() => AndroidHost.Reset();

    [Fact]
    public void ViewModelOutlivesRecreationAndIsClearedOnFinish()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var vm = activity.ViewModel;

        activity = AndroidHost.Recreate(activity);
        Assert.Same(vm, activity.ViewModel);
        Assert.Equal((1, 0), (vm.Created, vm.Destroyed));

        AndroidHost.MoveTo(activity, State.Destroyed);
        Assert.Equal(1, vm.Destroyed);
    }

    [Fact]
    public void ViewModelSubscriptionsFollowResumeAndPause()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var vm = activity.ViewModel;
        Assert.Equal((1, 1, 1, 0), (vm.Created, vm.Resumed, vm.Subscribed, vm.Unsubscribed));

        AndroidHost.MoveTo(activity, State.Started);
        Assert.Equal(1, vm.Unsubscribed);

        AndroidHost.MoveTo(activity, State.Resumed);
        Assert.Equal((1, 2, 2, 1), (vm.Created, vm.Resumed, vm.Subscribed, vm.Unsubscribed));
    }

    [Fact]
    public void CommitSafeCommitsAtOnceWhenResumed()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var calls = CommitSafe(activity);
        AndroidHost.Idle();

        Assert.Equal("before,after", string.Join(",", calls));
        Assert.NotNull(activity.SupportFragmentManager.FindFragmentByTag("f"));
    }

    [Fact]
    public void CommitSafeWaitsWhileStoppedUntilResumed()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        AndroidHost.MoveTo(activity, State.Created);
        var calls = CommitSafe(activity);
        AndroidHost.Idle();
        Assert.Empty(calls);
        AndroidHost.MoveTo(activity, State.Started);
        Assert.Empty(calls);
        Assert.Null(activity.SupportFragmentManager.FindFragmentByTag("f"));

        AndroidHost.MoveTo(activity, State.Resumed);
        Assert.Equal("before,after", string.Join(",", calls));
        Assert.NotNull(activity.SupportFragmentManager.FindFragmentByTag("f"));
    }

    private static List<string> CommitSafe(TestActivity activity)
    {
        var calls = new List<string>();
        activity.SupportFragmentManager.BeginTransaction().Add(new Fragment(), "f")
            .CommitSafe(activity.Lifecycle, new FragmentTransactionSafeCallback(() => calls.Add("before"), () => calls.Add("after")));
        return calls;
    }

    [Theory]
    [InlineData(true, null, ViewStates.Visible)]
    [InlineData(false, null, ViewStates.Gone)]
    [InlineData(false, VisibilityHint.Invisible, ViewStates.Invisible)]
    public void VisibilityConverterMapsBoolToViewStates(bool visible, VisibilityHint? hint, ViewStates expected)
    {
        RxAppEx.Init();
        var converter = Locator.Current.GetServices<IBindingTypeConverter>().Single(c => c.GetAffinityForObjects(typeof(bool), typeof(ViewStates)) > 0);

        Assert.True(converter.TryConvert(visible, typeof(ViewStates), hint, out var result));
        Assert.Equal(expected, result);
    }
}
