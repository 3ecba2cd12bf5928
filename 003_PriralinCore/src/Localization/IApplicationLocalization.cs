namespace Priralin.Core.Localization;

/// <summary>
/// Texts the shared code shows; each platform supplies them in the device language.
/// </summary>
public interface IApplicationLocalization
{
    string RegisterPhoneNetworkErrorMessage { get; }
    string RegisterErrorMessage { get; }
    string YourCodeSmsMessage { get; }
    string MissingConsent { get; }
    string AccessibilityMissingConsent { get; }
    string PositionOutsideNorway { get; }
    string PositionOutsideNorway2 { get; }
    string AddedToClipboard { get; }
    string ShareMyPosition { get; }
    string DistanceInKm { get; }
    string DistanceInMeter { get; }
    string DefibrillatorFloor { get; }

    string DefibrillatorStatusUnknown { get; }
    string DefibrillatorStatusNotActive { get; }
    string DefibrillatorStatusAlwaysOpen { get; }
    string DefibrillatorStatusClosingSoon { get; }

    /// <summary>
    /// Label put in front of today's opening hours, e.g. "Open" + " 08:00-16:00".
    /// </summary>
    string DefibrillatorStatusOpenAtTime { get; }

    string DefibrillatorStatusClosed { get; }
    string DefibrillatorStatusClosedOpensSoon { get; }

    string CallPromptText(string phone);
    string CallPromptTitle { get; }
    string PromptCall { get; }
    string PromptNo { get; }
    string ChatPromptText { get; }
    string ChatPromptTitle { get; }
    string ChatPromptChat { get; }
    string NotInNorwayPromptTitle { get; }
    string NotInNorwayPromptText { get; }
    string NumberNotRegistered { get; }
}
