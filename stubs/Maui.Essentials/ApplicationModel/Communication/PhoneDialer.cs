// Stand-in for MAUI Essentials PhoneDialer and IPhoneDialer (Android build): support comes from
// Microsoft.Maui.Essentials.PhoneState.PhoneDialerSupported; Open records a PhoneAction.Dial.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel.Communication;

public interface IPhoneDialer
{
    bool IsSupported { get; }
    void Open(string number);
}

public static class PhoneDialer
{
    public static IPhoneDialer Default { get; } = new PhoneDialerImplementation();
}

internal sealed class PhoneDialerImplementation : IPhoneDialer
{
    public bool IsSupported => PhoneState.PhoneDialerSupported;

    /// <summary>Opens the dialer with the number filled in; the user still presses call.</summary>
    public void Open(string number)
    {
        if (string.IsNullOrWhiteSpace(number))
            throw new ArgumentNullException(nameof(number));
        if (!IsSupported)
            throw new FeatureNotSupportedException();
        PhoneState.Record(PhoneAction.Dial, number);
    }
}
