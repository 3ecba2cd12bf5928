using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Views;
using AndroidStandIn;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using ReactiveUI;
using Splat;
using Tormelia.Droid.Extended;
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

        // Recreation gives a new activity instance, but the view model survives it without a
        // second creation or a destroy.
        activity = AndroidHost.Recreate(activity);
        Assert.Same(vm, activity.ViewModel);
        Assert.Equal((1, 0), (vm.Created, vm.Destroyed));

        // The view model is destroyed only once the activity itself is destroyed.
        AndroidHost.MoveTo(activity, State.Destroyed);
        Assert.Equal(1, vm.Destroyed);
    }

    [Fact]
    public void ViewModelSubscriptionsFollowResumeAndPause()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var vm = activity.ViewModel;
        // Launch reaches Resumed, so one subscription is active. Stepping back to Started
        // unsubscribes, and resuming again subscribes a second time without a new creation.
        Assert.Equal((1, 1, 1, 0), (vm.Created, vm.Resumed, vm.Subscribed, vm.Unsubscribed));

        AndroidHost.MoveTo(activity, State.Started);
        Assert.Equal(1, vm.Unsubscribed);

        AndroidHost.MoveTo(activity, State.Resumed);
        Assert.Equal((1, 2, 2, 1), (vm.Created, vm.Resumed, vm.Subscribed, vm.Unsubscribed));
    }

    [Fact]
    public void SwitchingBackToAnEarlierViewModelBindsItAgain()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var fragment = new TestFragment();
        // CommitNow attaches the fragment at once, so its view model exists when the loop reads
        // it.
        activity.SupportFragmentManager.BeginTransaction().Add(fragment, "f").CommitNow();

        foreach (IViewFor view in new IViewFor[] { activity, fragment })
        {
            var a = (TestViewModel)view.ViewModel!;
            var b = new TestViewModel();
            view.ViewModel = b;
            view.ViewModel = a;
            Assert.Equal((1, 0), (a.Bound, b.Bound));
        }
    }

    [Fact]
    public void OptionalUnregisteredViewModelOutsideTheStoreIsNull()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var fragment = new OptionalFragment();

        activity.SupportFragmentManager.BeginTransaction().Add(fragment, "f").CommitNow();

        // A fragment whose view model is optional and not registered gets null instead of failing.
        Assert.Null(fragment.ViewModel);
    }

    [Fact]
    public void MenuSubscriptionsAreReplacedOnEachPreparationAndUnboundCommandsLeaveTheItem()
    {
        // Init registers the binders and converters that the Locator lookups below depend on.
        RxAppEx.Init();
        var activity = AndroidHost.Launch<TestActivity>();
        AndroidHost.Idle();
        // Invalidating prepares the menu a second time. A count of 1 shows the first preparation's
        // subscription was replaced, not added to.
        activity.InvalidateOptionsMenu();
        AndroidHost.Idle();
        Assert.Equal(1, activity.MenuSubscriptions);

        var item = AndroidHost.OptionsMenu(activity)!.FindItem(1)!;
        var canExecute = new BehaviorSubject<bool>(true);
        // Takes the binder with the highest affinity for IMenuItem, which is how ReactiveUI
        // chooses a binder for a menu item.
        var binder = Locator.Current.GetServices<ICreatesCommandBinding>().MaxBy(b => b.GetAffinityForObject(typeof(IMenuItem), false))!;
        // Disposing the binding at once unbinds the command, so a later canExecute of false must
        // leave the item enabled.
        binder.BindCommandToObject(ReactiveCommand.Create(() => { }, canExecute), item, Observable.Return<object?>(null))!.Dispose();
        canExecute.OnNext(false);
        Assert.True(item.IsEnabled);
    }

    [Fact]
    public void SavedDarkThemeIsAppliedWhenTheSystemIsDarkToo()
    {
        AndroidHost.Configuration.UiMode = Android.Content.Res.UiMode.TypeNormal | Android.Content.Res.UiMode.NightYes;
        // A dark theme is saved while the system is also dark. Init must apply it, and switching
        // the system to light afterwards must not change the result.
        Application.Context.GetSharedPreferences("theme_manager_share_pref", FileCreationMode.Private)!.Edit()!.PutInt("theme_style_key", (int)ThemeType.DarkTheme).Commit();

        ThemeManager.Init(Application.Context);
        AndroidHost.Configuration.UiMode = Android.Content.Res.UiMode.TypeNormal | Android.Content.Res.UiMode.NightNo;

        Assert.Equal((ThemeType.DarkTheme, AppCompatDelegate.ModeNightYes), (ThemeManager.CurrentTheme, AppCompatDelegate.DefaultNightMode));
    }

    [Fact]
    public void CommitSafeCommitsAtOnceWhenResumed()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        var calls = CommitSafe(activity);
        AndroidHost.Idle();

        // When the activity is resumed, both callbacks run and the fragment is added once the host
        // idles.
        Assert.Equal("before,after", string.Join(",", calls));
        Assert.NotNull(activity.SupportFragmentManager.FindFragmentByTag("f"));
    }

    [Fact]
    public void CommitSafeWaitsWhileStoppedUntilResumed()
    {
        var activity = AndroidHost.Launch<TestActivity>();
        // Created stands for stopped. Neither idling nor Started runs the commit; it waits for
        // Resumed and then runs both callbacks in order.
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
        // before and after are recorded around the commit, so their order and timing show when the
        // commit actually ran.
        activity.SupportFragmentManager.BeginTransaction().Add(new Fragment(), "f")
            .CommitSafe(activity.Lifecycle, new FragmentTransactionSafeCallback(() => calls.Add("before"), () => calls.Add("after")));
        return calls;
    }

    /// <summary>
    /// True maps to Visible; false maps to Gone unless the hint asks for Invisible.
    /// </summary>
    [Theory]
    [InlineData(true, null, ViewStates.Visible)]
    [InlineData(false, null, ViewStates.Gone)]
    [InlineData(false, VisibilityHint.Invisible, ViewStates.Invisible)]
    public void VisibilityConverterMapsBoolToViewStates(bool visible, VisibilityHint? hint, ViewStates expected)
    {
        RxAppEx.Init();
        // Exactly one registered converter must claim the bool to ViewStates conversion.
        var converter = Locator.Current.GetServices<IBindingTypeConverter>().Single(c => c.GetAffinityForObjects(typeof(bool), typeof(ViewStates)) > 0);

        Assert.True(converter.TryConvert(visible, typeof(ViewStates), hint, out var result));
        Assert.Equal(expected, result);
    }
}
