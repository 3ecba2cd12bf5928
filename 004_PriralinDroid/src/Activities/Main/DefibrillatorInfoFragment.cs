/*
 * Shows one defibrillator's name, opening hours, distance and scrollable description, and connects
 * the navigate and disclaimer buttons to view model commands. Text values are bound directly into
 * the text views. Opening importance is bound into a private property whose setter colors the
 * hours text from a map filled in OnCreate. SetupUserInterface resets that property each time a
 * view is built, so the color is reapplied to the new view.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Priralin.Core.Dto;
using Priralin.Core.ViewModels.Main;
using ReactiveUI;

namespace Priralin.Droid.Activities.Main
{
    public class DefibrillatorInfoFragment : BaseTopMainFragment<DefibrillatorInfoViewModel>
    {
        /// <summary>
        /// Holds colors only for Open, Warning and Closed, resolved from color resources in
        /// OnCreate. HandleOpeningImportance indexes it directly, so a value without an entry
        /// throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<OpeningImportance, Color> _colorsMap = new();
        private TextView _nameTextView;
        private TextView _isOpenTextView;
        private TextView _distanceTextView;
        private TextView _descriptionTextView;
        private Button _navigateButton;
        private TextView _disclaimerButton;
        private OpeningImportance _openingImportance;

        private OpeningImportance OpeningImportance
        {
            get => _openingImportance;
            set
            {
                // Starts at the enum default, so if the first bound value equals that default, the
                // setter returns early and the hours text keeps its layout color; Unknown has no
                // color of its own.
                if (_openingImportance == value)
                    return;

                _openingImportance = value;
                // Before the view exists, the value is only stored; SetupUserInterface resets it,
                // so the value bound to a new view is applied.
                if (View is not null)
                    HandleOpeningImportance(value);
            }
        }

        protected override int LayoutId => Resource.Layout.frag_defibrillator_info;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Colors are resolved with the fragment's Context, so this needs an attached context;
            // OnCreate runs before any view exists, so the map is full before the setter first
            // reaches HandleOpeningImportance.
            _colorsMap[OpeningImportance.Open] = new Color(ContextCompat.GetColor(Context, Resource.Color.open));
            _colorsMap[OpeningImportance.Warning] =
                new Color(ContextCompat.GetColor(Context, Resource.Color.warning));
            _colorsMap[OpeningImportance.Closed] =
                new Color(ContextCompat.GetColor(Context, Resource.Color.closed));
        }

        protected override void SetupUserInterface(View view)
        {
            base.SetupUserInterface(view);
            // Without this reset, a new view would keep its layout color. For example, the old
            // view showed Warning and the view model still holds Warning, so the setter would see
            // no change and skip coloring.
            _openingImportance = default;
            _nameTextView = view.FindViewById<TextView>(Resource.Id.defibrillator_info_name_text_view);
            _isOpenTextView = view.FindViewById<TextView>(Resource.Id.defibrillator_info_is_open_text_view);
            _distanceTextView =
                view.FindViewById<TextView>(Resource.Id.defibrillator_info_distance_text_view);
            _descriptionTextView = view.FindViewById<TextView>(Resource.Id.defibrillator_info_description_text_view);
            // The ScrollingMovementMethod lets a long description scroll inside the text view
            // itself, with a scrollbar that stays visible and no faded edge.
            _descriptionTextView.VerticalScrollBarEnabled = true;
            _descriptionTextView.ScrollbarFadingEnabled = false;
            _descriptionTextView.VerticalFadingEdgeEnabled = false;
            _descriptionTextView.MovementMethod = new ScrollingMovementMethod();

            _navigateButton = view.FindViewById<Button>(Resource.Id.defibrillator_info_navigate_button);
            // A Button is a TextView, so the TextView-typed field accepts it.
            _disclaimerButton = view.FindViewById<Button>(Resource.Id.defibrillator_info_disclaimer_button);
        }

        protected override void SetupReactiveSubscriptions(
            DefibrillatorInfoViewModel viewModel,
            CompositeDisposable disp)
        {
            base.SetupReactiveSubscriptions(viewModel, disp);
            // Title, hours, distance and description are written straight to the views. Only
            // OpeningImportance goes through a property, because it changes a color rather than
            // text.
            this.OneWayBind(viewModel, vm => vm.Title, v => v._nameTextView.Text)
                .DisposeWith(disp);

            this.OneWayBind(viewModel, vm => vm.OpenHours, v => v._isOpenTextView.Text)
                .DisposeWith(disp);

            this.OneWayBind(viewModel, vm => vm.OpeningImportance, v => v.OpeningImportance)
                .DisposeWith(disp);

            this.OneWayBind(viewModel, vm => vm.Distance, v => v._distanceTextView.Text)
                .DisposeWith(disp);

            this.OneWayBind(viewModel, vm => vm.Description, v => v._descriptionTextView.Text)
                .DisposeWith(disp);

            // Each tap on the button runs the view model command. The binding ends with the other
            // subscriptions when disp is disposed.
            this.BindCommand(viewModel, vm => vm.NavigateWithMap, v => v._navigateButton)
                .DisposeWith(disp);

            this.BindCommand(viewModel, vm => vm.Disclaimer, v => v._disclaimerButton)
                .DisposeWith(disp);
        }

        /// <summary>
        /// Only changes the text color; the hours text itself comes from the OpenHours binding.
        /// </summary>
        private void HandleOpeningImportance(OpeningImportance openingImportance)
        {
            _isOpenTextView.SetTextColor(_colorsMap[openingImportance]);
        }
    }
}
