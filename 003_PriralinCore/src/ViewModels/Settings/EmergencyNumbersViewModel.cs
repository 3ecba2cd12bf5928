/*
 * Edits the fire, health and police numbers and returns them as an EmergencyNumbers result. Each
 * "Changed" flag compares a field with the Norway defaults, not with the numbers passed in, and
 * Reset is enabled while any flag is set. TryGetResult builds the result, using the passed-in
 * numbers for any field left blank.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Priralin.Core.Extensions;
using Priralin.Core.Models;
using Priralin.Core.Utils;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Priralin.Core.ViewModels.Settings
{
    public class EmergencyNumbersViewModel : BaseViewModelResult<EmergencyNumbers>
    {
        private readonly EmergencyNumbers _emergencyNumbers;

        public EmergencyNumbersViewModel(EmergencyNumbers emergencyNumbers)
        {
            _emergencyNumbers = emergencyNumbers;

            // True whenever the field differs from the Norway default, including while it is null
            // or blank.
            this.WhenAnyValue(vm => vm.FireNumber)
                .Select(s => s != EmergencyNumbers.Norway.FireNumber)
                .ToPropertyEx(this, vm => vm.FireNumberChanged);

            this.WhenAnyValue(vm => vm.HealthNumber)
                .Select(s => s != EmergencyNumbers.Norway.HealthNumber)
                .ToPropertyEx(this, vm => vm.HealthNumberChanged);

            this.WhenAnyValue(vm => vm.PoliceNumber)
                .Select(s => s != EmergencyNumbers.Norway.PoliceNumber)
                .ToPropertyEx(this, vm => vm.PoliceNumberChanged);

            var canExecuteReset = this.WhenAnyValue(vm => vm.FireNumberChanged,
                vm => vm.HealthNumberChanged, vm => vm.PoliceNumberChanged,
                (fire, health, police) => fire || health || police);

            // Reset reloads the Norway defaults, which clears all three Changed flags and disables
            // Reset again.
            Reset = ReactiveCommand.Create(() => { LoadData(EmergencyNumbers.Norway); }, canExecuteReset);

            LoadData(emergencyNumbers);
        }

        [Reactive]
        public string? FireNumber { get; set; }

        [ObservableAsProperty]
        public bool FireNumberChanged { get; }

        [Reactive]
        public string? HealthNumber { get; set; }

        [ObservableAsProperty]
        public bool HealthNumberChanged { get; }

        [Reactive]
        public string? PoliceNumber { get; set; }

        [ObservableAsProperty]
        public bool PoliceNumberChanged { get; }

        public ReactiveCommand<Unit, Unit> Reset { get; }

        private EmergencyNumbers CreateEmergencyNumbers()
        {
            // Blank or whitespace entries are written back as null so the ?? below falls back to
            // the passed-in number. Example: Fire "  " becomes null and the result keeps the
            // original fire number.
            if (string.IsNullOrWhiteSpace(FireNumber))
            {
                FireNumber = null;
            }

            if (string.IsNullOrWhiteSpace(HealthNumber))
            {
                HealthNumber = null;
            }

            if (string.IsNullOrWhiteSpace(PoliceNumber))
            {
                PoliceNumber = null;
            }

            return new EmergencyNumbers(FireNumber ?? _emergencyNumbers.FireNumber,
                HealthNumber ?? _emergencyNumbers.HealthNumber, PoliceNumber ?? _emergencyNumbers.PoliceNumber);
        }

        protected override bool TryGetResult(out EmergencyNumbers result)
        {
            var emergencyNumbers = CreateEmergencyNumbers();
            // Hands back the original instance when the values are equal, and always reports
            // success.
            result = _emergencyNumbers.Equals(emergencyNumbers) ? _emergencyNumbers : emergencyNumbers;

            return true;
        }

        private void LoadData(EmergencyNumbers emergencyNumbers)
        {
            FireNumber = emergencyNumbers.FireNumber;
            HealthNumber = emergencyNumbers.HealthNumber;
            PoliceNumber = emergencyNumbers.PoliceNumber;
        }
    }
}
