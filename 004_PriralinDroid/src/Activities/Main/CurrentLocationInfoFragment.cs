/*
 * Shows the current position as latitude and longitude text or, when the view model reports a
 * location problem, a looping white-tinted Lottie animation with a message in its place. The view
 * model's UIState and CurrentLocationDescription are one-way bound into private properties whose
 * setters skip unchanged values and touch the views only once View exists. SetupUserInterface then
 * applies whatever those properties already hold to the newly found views, so the display matches
 * the last bound values. A long press on either coordinate opens a popup menu whose items run the
 * view model's copy or share command on the current description.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Airbnb.Lottie;
using Airbnb.Lottie.Model;
using Airbnb.Lottie.Value;
using Priralin.Core.Extensions;
using Priralin.Core.Models;
using Priralin.Core.ViewModels.Main;
using ReactiveUI;
using Tormelia.Core.Extended.Extensions;
using Tormelia.Droid.Extended.Extensions;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace Priralin.Droid.Activities.Main
{
    public class CurrentLocationInfoFragment : BaseTopMainFragment<CurrentLocationInfoViewModel>
    {
        private View _errorContent;
        private LottieAnimationView _lottieAnimationView;
        private TextView _errorTextView;
        private TextView _latTextView;
        private TextView _lonTextView;
        /// <summary>
        /// Backing fields keep the last bound values even while no view exists, so
        /// SetupUserInterface can apply them later.
        /// </summary>
        private CurrentLocationInfoUIState _uiState;
        private FormattedCoordinateDescription _currentLocationDescription;

        /// <summary>
        /// Because equal values return early, HandleUIState runs only on a real change and does not
        /// restart the error animation each time the same state is bound again.
        /// </summary>
        private CurrentLocationInfoUIState UIState
        {
            get => _uiState;
            set
            {
                if (_uiState == value)
                    return;

                _uiState = value;
                if (View is not null)
                    HandleUIState(_uiState);
            }
        }

        /// <summary>
        /// If the stored description is null, the null-conditional Equals yields null, which is not
        /// true, so the setter always proceeds. For example, binding null while null is stored
        /// still calls UpdateCoordinateDescription, which writes empty strings to both views.
        /// </summary>
        private FormattedCoordinateDescription CurrentLocationDescription
        {
            get => _currentLocationDescription;
            set
            {
                if (_currentLocationDescription?.Equals(value) == true)
                    return;

                _currentLocationDescription = value;
                if (View is not null)
                    UpdateCoordinateDescription(_currentLocationDescription);
            }
        }

        protected override int LayoutId => Resource.Layout.frag_current_location_info;

        protected override void SetupUserInterface(View view)
        {
            base.SetupUserInterface(view);
            _errorContent = view.FindViewById(Resource.Id.current_location_info_error_content);
            _lottieAnimationView = view.FindViewById<LottieAnimationView>(Resource.Id.current_location_info_error_animation);
            _errorTextView = view.FindViewById<TextView>(Resource.Id.current_location_info_error_text_view);
            _latTextView = view.FindViewById<TextView>(Resource.Id.current_location_info_lat_text_view);
            _lonTextView = view.FindViewById<TextView>(Resource.Id.current_location_info_lon_text_view);
            // Applies the stored values to the views found above; the property setters skipped the
            // view update while View was null.
            HandleUIState(UIState);
            UpdateCoordinateDescription(CurrentLocationDescription);
        }

        protected override void SetupReactiveSubscriptions(
            CurrentLocationInfoViewModel viewModel,
            CompositeDisposable disp)
        {
            base.SetupReactiveSubscriptions(viewModel, disp);
            // Both coordinate views share one handler, so a long press on either opens the same
            // menu for the whole position. The subscriptions end when disp is disposed.
            _latTextView
                .WhenLongClick()
                .Subscribe(_ => OnLongPress())
                .DisposeWith(disp);

            _lonTextView
                .WhenLongClick()
                .Subscribe(_ => OnLongPress())
                .DisposeWith(disp);

            // Binds to the private properties rather than straight to the views, so the equality
            // check and the View null guard apply to every update.
            this.OneWayBind(viewModel, vm => vm.CurrentLocationDescription, v => v.CurrentLocationDescription)
                .DisposeWith(disp);

            this.OneWayBind(viewModel, vm => vm.UIState, v => v.UIState)
                .DisposeWith(disp);
        }

        /// <summary>
        /// Each press gets its own CompositeDisposable that holds the popup's dismiss and
        /// item-click subscriptions. It is disposed on dismiss or after an item is handled,
        /// whichever comes first, and a second Dispose call on a CompositeDisposable has no effect.
        /// </summary>
        private void OnLongPress()
        {
            var disp = new CompositeDisposable();
            // The menu is anchored to the fragment's root view and placed at its bottom, centered
            // horizontally.
            var popup = new PopupMenu(Context, View, (int)(GravityFlags.Bottom | GravityFlags.CenterHorizontal));
            popup.Inflate(Resource.Menu.menu_plain_location);
            popup.Events().DismissEvent.Subscribe(_ => disp.Dispose()).DisposeWith(disp);
            popup.Events().MenuItemClick.Subscribe(e =>
                {
                    // Marks the click as consumed before acting on the item. Item ids other than
                    // copy and share only end the subscriptions.
                    e.Handled = true;
                    switch (e.Item.ItemId)
                    {
                        case Resource.Id.copy:
                            // Reads the description from the view model when the item is clicked,
                            // not from the fragment's cached copy.
                            ViewModel.CopyPosition.SafeExecute(ViewModel.CurrentLocationDescription);
                            break;
                        case Resource.Id.share:
                            ViewModel.SharePosition.SafeExecute(ViewModel.CurrentLocationDescription);
                            break;
                    }

                    disp.Dispose();
                })
                .DisposeWith(disp);
            popup.Show();
        }


        /// <summary>
        /// The "**" key path matches every layer, so the white color filter tints the whole
        /// animation. HandleUIState calls this after each SetAnimation.
        /// </summary>
        private void ConfigureLottie()
        {
            var filter = new SimpleColorFilter(ContextCompat.GetColor(Context, Resource.Color.white));
            var keyPath = new KeyPath("**");
            _lottieAnimationView.AddValueCallback(
                keyPath,
                LottieProperty.ColorFilter,
                new LottieValueCallback(filter));
        }

        private void UpdateCoordinateDescription(FormattedCoordinateDescription coordinateDescription)
        {
            _latTextView.Text = coordinateDescription?.LatitudeDescription ?? "";
            _lonTextView.Text = coordinateDescription?.LongitudeDescription ?? "";
        }

        /// <summary>
        /// Cancels any running animation first, so switching to None stops a looping error
        /// animation. The three error states share one branch and take their animation and text
        /// from the two lookup methods below. None hides the error panel and shows both
        /// coordinates, and any other value throws.
        /// </summary>
        private void HandleUIState(CurrentLocationInfoUIState uiState)
        {
            _lottieAnimationView.CancelAnimation();
            switch (uiState)
            {
                case CurrentLocationInfoUIState.NoGps or CurrentLocationInfoUIState.LocationAccuracy or CurrentLocationInfoUIState.NoLocation:
                    _lottieAnimationView.SetAnimation(GetLottieAnimationResource(uiState));
                    ConfigureLottie();
                    _lottieAnimationView.Loop(true);
                    _lottieAnimationView.PlayAnimation();
                    _errorTextView.Text = GetString(GetErrorStringResource(uiState));
                    _errorContent.Visibility = ViewStates.Visible;
                    _latTextView.Visibility = ViewStates.Gone;
                    _lonTextView.Visibility = ViewStates.Gone;
                    break;
                case CurrentLocationInfoUIState.None:
                    _errorContent.Visibility = ViewStates.Gone;
                    _latTextView.Visibility = ViewStates.Visible;
                    _lonTextView.Visibility = ViewStates.Visible;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(uiState), uiState, null);
            }
        }

        /// <summary>
        /// Maps only the three error states; None or any other value throws, so only the error
        /// branch of HandleUIState calls it. For example, LocationAccuracy gives the
        /// finding_location string.
        /// </summary>
        private static int GetErrorStringResource(CurrentLocationInfoUIState uiState)
        {
            return uiState switch
            {
                CurrentLocationInfoUIState.NoGps => Resource.String.error_location_position_not_working,
                CurrentLocationInfoUIState.LocationAccuracy => Resource.String.finding_location,
                CurrentLocationInfoUIState.NoLocation => Resource.String.requesting_location,
                _ => throw new ArgumentOutOfRangeException(nameof(uiState), uiState, null)
            };
        }

        /// <summary>
        /// Has the same cases as GetErrorStringResource. For example, LocationAccuracy gives the
        /// location_finding animation, so each error state gets a matching animation and message.
        /// </summary>
        private static int GetLottieAnimationResource(CurrentLocationInfoUIState uiState)
        {
            return uiState switch
            {
                CurrentLocationInfoUIState.NoGps => Resource.Raw.animation_no_connection,
                CurrentLocationInfoUIState.LocationAccuracy => Resource.Raw.animation_location_finding,
                CurrentLocationInfoUIState.NoLocation => Resource.Raw.animation_location_request,
                _ => throw new ArgumentOutOfRangeException(nameof(uiState), uiState, null)
            };
        }
    }
}
