using System.ComponentModel;
using System.Runtime.CompilerServices;
using Priralin.Core.Services;
using Newtonsoft.Json;

namespace Priralin.Core.Models;

/// <summary>
/// The user's persisted state; AppStateManager saves it as JSON on every property change.
/// </summary>
public class AppState : INotifyPropertyChanged
{
    private string? _phone;
    private bool _showInfo = true;
    private EmergencyNumbers _emergencyNumbers = EmergencyNumbers.Norway;
    private bool _consentSMS;
    private bool _consentEmail;
    private string? _email;
    private ConsentAgreed _consentAgreed = ConsentAgreed.NotSet;
    private CoordinateFormat _coordinateFormat = CoordinateFormat.DDM;
    private MapType _mapType = MapType.Street;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string? Phone
    {
        get => _phone;
        set => SetField(ref _phone, value);
    }

    /// <summary>
    /// Whether the info header on the main screen is open.
    /// </summary>
    public bool ShowInfo
    {
        get => _showInfo;
        set => SetField(ref _showInfo, value);
    }

    /// <summary>
    /// Replaced, never filled in, when read from JSON: the default is the shared
    /// <see cref="EmergencyNumbers.Norway"/> instance, which must not change.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public EmergencyNumbers EmergencyNumbers
    {
        get => _emergencyNumbers;
        set => SetField(ref _emergencyNumbers, value);
    }

    public bool ConsentSMS
    {
        get => _consentSMS;
        set => SetField(ref _consentSMS, value);
    }

    public bool ConsentEmail
    {
        get => _consentEmail;
        set => SetField(ref _consentEmail, value);
    }

    public string? Email
    {
        get => _email;
        set => SetField(ref _email, value);
    }

    public ConsentAgreed ConsentAgreed
    {
        get => _consentAgreed;
        set => SetField(ref _consentAgreed, value);
    }

    public CoordinateFormat CoordinateFormat
    {
        get => _coordinateFormat;
        set => SetField(ref _coordinateFormat, value);
    }

    public MapType MapType
    {
        get => _mapType;
        set => SetField(ref _mapType, value);
    }

    /// <summary>
    /// A copy of every value, without the change subscribers.
    /// </summary>
    public AppState Clone()
    {
        return new AppState
        {
            Phone = Phone,
            ShowInfo = ShowInfo,
            EmergencyNumbers = EmergencyNumbers,
            ConsentSMS = ConsentSMS,
            ConsentEmail = ConsentEmail,
            Email = Email,
            ConsentAgreed = ConsentAgreed,
            CoordinateFormat = CoordinateFormat,
            MapType = MapType,
        };
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
