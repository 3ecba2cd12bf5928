// Stands in for the storage behind the app's servers: phone registrations, SMS/e-mail consents,
// the SMS gateway's outbox and the positions the emergency proxies receive. Kept in memory only.
namespace Priralin.Server;

public record PhoneRegistration(
    string Phone,
    string? Language,
    string? Device,
    string? Manufacturer,
    string? Version,
    string? Platform,
    string? AppVersion,
    string? Latitude,
    string? Longitude,
    DateTime RegisteredAt);

public record SmsMessage(int Id, string To, string Message, DateTime SentAt);

public record ReceivedPosition(
    int Id,
    string Proxy,
    string Phone,
    double Latitude,
    double Longitude,
    int EmergencyType,
    double Accuracy,
    string? Message,
    string? Os,
    string? Version,
    int Attempt,
    DateTime ReceivedAt);

public record Consents(string[] Sms, string[] Email);

/// <summary>
/// Thread-safe in-memory state; one instance per server.
/// </summary>
public sealed class ServerState
{
    private readonly object _gate = new();
    private readonly Dictionary<string, PhoneRegistration> _registrations = new();
    private readonly HashSet<string> _smsConsents = new();
    private readonly HashSet<string> _emailConsents = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<SmsMessage> _outbox = new();
    private readonly List<ReceivedPosition> _positions = new();

    /// <summary>
    /// Stores (or replaces) the registration and tells whether the number already has SMS consent.
    /// </summary>
    public bool Register(PhoneRegistration registration)
    {
        lock (_gate)
        {
            _registrations[registration.Phone] = registration;
            return _smsConsents.Contains(registration.Phone);
        }
    }

    public void SetConsent(string? phone, string? email, bool on)
    {
        lock (_gate)
        {
            if (phone != null)
            {
                if (on) _smsConsents.Add(phone);
                else _smsConsents.Remove(phone);
            }

            if (email != null)
            {
                if (on) _emailConsents.Add(email);
                else _emailConsents.Remove(email);
            }
        }
    }

    public SmsMessage AddSms(string to, string message)
    {
        lock (_gate)
        {
            var sms = new SmsMessage(_outbox.Count + 1, to, message, DateTime.UtcNow);
            _outbox.Add(sms);
            return sms;
        }
    }

    public ReceivedPosition AddPosition(Func<int, ReceivedPosition> create)
    {
        lock (_gate)
        {
            var position = create(_positions.Count + 1);
            _positions.Add(position);
            return position;
        }
    }

    public PhoneRegistration[] Registrations
    {
        get { lock (_gate) return _registrations.Values.ToArray(); }
    }

    public Consents Consents
    {
        get
        {
            lock (_gate)
                return new Consents(_smsConsents.Order().ToArray(), _emailConsents.Order().ToArray());
        }
    }

    public SmsMessage[] Outbox
    {
        get { lock (_gate) return _outbox.ToArray(); }
    }

    public ReceivedPosition[] Positions
    {
        get { lock (_gate) return _positions.ToArray(); }
    }
}
