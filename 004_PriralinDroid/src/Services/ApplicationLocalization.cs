/*
 * Supplies the app's localized user-facing texts to shared code by reading Android string
 * resources through the context given at construction. Every property performs a fresh lookup on
 * each read, so nothing is cached. The only text that takes a parameter is the call prompt, which
 * formats the phone number into its resource.
 */
using Android.Content;
using Priralin.Core.Localization;

namespace Priralin.Droid.Services;

public class ApplicationLocalization : IApplicationLocalization
{
    /// <summary>
    /// Context whose resources back every string; it is held for the object's whole lifetime.
    /// </summary>
    private readonly Context _context;

    public ApplicationLocalization(Context context)
    {
        _context = context;
    }

    public string RegisterPhoneNetworkErrorMessage => GetString(Resource.String.cant_connect_to_service);

    public string RegisterErrorMessage => GetString(Resource.String.something_went_wrong);

    public string YourCodeSmsMessage => GetString(Resource.String.your_code_sms_message);

    public string MissingConsent => GetString(Resource.String.we_need_your_content);

    public string AccessibilityMissingConsent => GetString(Resource.String.missing_consent_accessibility);

    public string PositionOutsideNorway => GetString(Resource.String.you_are_located_outside_norway);

    public string PositionOutsideNorway2 => GetString(Resource.String.you_are_located_outside_norway_2);

    public string AddedToClipboard => GetString(Resource.String.added_to_clipboard);

    public string ShareMyPosition => GetString(Resource.String.share_my_position);

    public string DistanceInKm => GetString(Resource.String.distance_in_km);

    public string DistanceInMeter => GetString(Resource.String.distance_in_meter);

    public string DefibrillatorFloor => GetString(Resource.String.floor);

    public string DefibrillatorStatusUnknown => GetString(Resource.String.defi_unknown);

    public string DefibrillatorStatusNotActive => GetString(Resource.String.defi_inactive);

    public string DefibrillatorStatusAlwaysOpen => GetString(Resource.String.defi_always_open);

    public string DefibrillatorStatusClosingSoon => GetString(Resource.String.defi_closing_soon);

    public string DefibrillatorStatusOpenAtTime => GetString(Resource.String.defi_default);

    public string DefibrillatorStatusClosed => GetString(Resource.String.defi_closed);

    public string DefibrillatorStatusClosedOpensSoon => GetString(Resource.String.defi_closed_opens_soon);

    /// <summary>
    /// Uses the format overload of Context.GetString, so phone fills the placeholder in
    /// call_prompt_message; for example, "12345678" appears in the returned text where the
    /// resource's format placeholder stands.
    /// </summary>
    public string CallPromptText(string phone)
    {
        return _context.GetString(Resource.String.call_prompt_message, phone);
    }

    public string CallPromptTitle => GetString(Resource.String.call);

    public string PromptCall => GetString(Resource.String.yes);

    public string PromptNo => GetString(Resource.String.no);

    public string ChatPromptText => GetString(Resource.String.chat_prompt_message);

    public string ChatPromptTitle => GetString(Resource.String.chat);

    public string ChatPromptChat => GetString(Resource.String.send_chat);

    public string NotInNorwayPromptTitle => GetString(Resource.String.not_in_norway_alert_title);

    public string NotInNorwayPromptText => GetString(Resource.String.not_in_norway_alert_message);

    public string NumberNotRegistered => GetString(Resource.String.number_not_registered);

    /// <summary>
    /// Shared lookup for the parameterless texts, going through Context.Resources; an id missing
    /// from the resources makes the Android call throw Resources.NotFoundException rather than
    /// return null.
    /// </summary>
    private string GetString(int id)
    {
        return _context.Resources.GetString(id);
    }
}
