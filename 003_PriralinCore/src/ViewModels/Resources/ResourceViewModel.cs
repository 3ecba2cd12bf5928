/*
 * Builds the detail screen for one resource entry. The constructor copies the display text and
 * creates two collections from the same resource fields. Quick actions are phone, email, website
 * and map, in that order. Detail rows are phone, email, website and a composed address, each
 * carrying a command that opens the matching platform feature. Entries are added only for fields
 * that are not null or whitespace, and for a map action only when both coordinates are present.
 * Command creation goes through shared helpers, so both collections behave the same way for the
 * same field.
 */
using System.Reactive;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Localization;
using Priralin.Core.Services;
using IMap = Microsoft.Maui.ApplicationModel.IMap;

namespace Priralin.Core.ViewModels.Resources;

public class ResourceViewModel : BaseViewModel
{
    private readonly IPhoneDialer _phoneDialer;
    private readonly IEmail _email;
    private readonly IMap _map;
    private readonly Microsoft.Maui.ApplicationModel.IBrowser _browser;
    private readonly IResourcesLocalization _resourcesLocalization;
    
    public string[] Images { get; } = Array.Empty<string>();

    public ResourceViewModel(Resource resource, ResourceItemServices resourceItemServices)
    {
        _phoneDialer = resourceItemServices.PhoneDialer;
        _email = resourceItemServices.Email;
        _map = resourceItemServices.Map;
        _browser = resourceItemServices.Browser;
        _resourcesLocalization = resourceItemServices.ResourcesLocalization;

        Title = resource.Name;
        Description = resource.Description;
        // Turns literal backslash-n sequences stored in the text into real line breaks.
        Info = resource.Info.Replace("\\n", "\n");
        Icon = resource.Icon.ToResourceIcon();
        QuickActions = CreateQuickActionFromResource(resource);
        DetailItems = CreateDetailsItemsFromResource(resource);
    }

    public string Description { get; }

    public string Info { get; }

    public string Icon { get; }

    public ResourceDetailItem[] DetailItems { get; }

    public ResourceItemQuickActionViewModel[] QuickActions { get; }

    private ResourceItemQuickActionViewModel[] CreateQuickActionFromResource(Resource resource)
    {
        // The capacity of 4 matches the most actions this method can add.
        var quickActions = new List<ResourceItemQuickActionViewModel>(4);

        if (!string.IsNullOrWhiteSpace(resource.Phone))
        {
            var icon = ResourceType.Phone;
            var label = _resourcesLocalization.Call;
            var command = CreatePhoneCommand(resource.Phone);
            quickActions.Add(new ResourceItemQuickActionViewModel(label, icon, command));
        }

        if (!string.IsNullOrWhiteSpace(resource.Email))
        {
            var icon = ResourceType.Email;
            var label = _resourcesLocalization.Email;
            var emailMessage = new EmailMessage(string.Empty, string.Empty, resource.Email);
            var command = CreateEmailCommand(emailMessage);
            quickActions.Add(new ResourceItemQuickActionViewModel(label, icon, command));
        }

        if (!string.IsNullOrWhiteSpace(resource.Url))
        {
            var icon = ResourceType.Web;
            var label = _resourcesLocalization.Website;
            var command = CreateWebCommand(resource.Url);
            quickActions.Add(new ResourceItemQuickActionViewModel(label, icon, command));
        }

        if (resource?.Lat != null && resource?.Long != null)
        {
            var icon = ResourceType.Map;
            var label = _resourcesLocalization.Map;
            var command = CreateOpenMapCommand(new Location(resource.Lat.Value, resource.Long.Value));
            quickActions.Add(new ResourceItemQuickActionViewModel(label, icon, command));
        }

        return quickActions.ToArray();
    }

    private ResourceDetailItem[] CreateDetailsItemsFromResource(Resource resource)
    {
        var items = new List<ResourceDetailItem>();
        if (!string.IsNullOrWhiteSpace(resource.Phone))
        {
            items.Add(new ResourceDetailItem
            {
                Name = _resourcesLocalization.Phone,
                Value = resource.Phone,
                Open = CreatePhoneCommand(resource.Phone)
            });
        }

        if (!string.IsNullOrWhiteSpace(resource.Email))
        {
            items.Add(new ResourceDetailItem
            {
                Name = _resourcesLocalization.Email,
                Value = resource.Email,
                Open = CreateEmailCommand(new EmailMessage(string.Empty, string.Empty, resource.Email))
            });
        }

        if (!string.IsNullOrWhiteSpace(resource.Url))
        {
            items.Add(new ResourceDetailItem
            {
                Name = _resourcesLocalization.Website,
                Value = resource.Url,
                Open = CreateWebCommand(resource.Url)
            });
        }

        var addressItem = this.CreateAddressDetailItemFromResource(resource);
        if (addressItem != null)
        {
            items.Add(addressItem);
        }

        return items.ToArray();
    }

    /// <summary>
    /// Returns null when the device cannot dial, so the phone action and the phone row exist
    /// without a working command.
    /// </summary>
    private ReactiveCommand<Unit, Unit>? CreatePhoneCommand(string phone)
    {
        if (_phoneDialer.IsSupported)
        {
            return ReactiveCommand.Create(() => _phoneDialer.Open(phone));
        }
        return null;
    }

    /// <summary>
    /// Compose failures, such as no mail client being available, are logged as a warning and do not
    /// fault the command.
    /// </summary>
    private ReactiveCommand<Unit, Unit> CreateEmailCommand(EmailMessage emailMessage)
    {
        return ReactiveCommand.CreateFromTask(async () =>
        {
            try
            {
                await _email.ComposeAsync(emailMessage);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "Failed to compose email");
            }
        });
    }

    /// <summary>
    /// Errors from opening the browser are not caught here, so they surface through the command's
    /// ThrownExceptions.
    /// </summary>
    private ReactiveCommand<Unit, Unit> CreateWebCommand(string url)
    {
        return ReactiveCommand.CreateFromTask(async () =>
        {
            await _browser.OpenAsync(url);
            return Unit.Default;
        });
    }

    private ReactiveCommand<Unit, Unit> CreateOpenMapCommand(Location location)
    {
        return ReactiveCommand.CreateFromTask(() => _map.OpenAsync(location));
    }

    /// <summary>
    /// Composes up to four lines: Address1, Address2, "Zip, City" and Country. For example, "Street
    /// 1", "1234" and "Town" with Country "Land" give "Street 1\n1234, Town\nLand". Country goes on
    /// its own line only when a zip or city was written before it.
    /// </summary>
    private ResourceDetailItem? CreateAddressDetailItemFromResource(Resource resource)
    {
        var address = new System.Text.StringBuilder();
        if (!string.IsNullOrWhiteSpace(resource.Address1))
        {
            address.AppendLine(resource.Address1);
        }

        if (!string.IsNullOrWhiteSpace(resource.Address2))
        {
            address.AppendLine(resource.Address2);
        }

        var cityDefined = false;
        if (!string.IsNullOrWhiteSpace(resource.Zip))
        {
            cityDefined = true;
            address.Append(resource.Zip);
        }

        if (!string.IsNullOrWhiteSpace(resource.City))
        {
            address.Append(cityDefined ? ", " : "");
            address.Append(resource.City);
            cityDefined = true;
        }

        if (!string.IsNullOrWhiteSpace(resource.Country))
        {
            if (cityDefined)
            {
                address.AppendLine();
            }

            address.Append(resource.Country);
        }

        // Removes the line break left by AppendLine when the last written part was Address1 or
        // Address2. An address with no usable parts yields no detail row.
        var addr = address.ToString().TrimEnd('\n');
        if (string.IsNullOrWhiteSpace(addr))
        {
            return null;
        }

        // Known coordinates are used directly. Otherwise the address text is geocoded when the
        // command runs, and the map opens at the first match. When nothing is found, the command
        // does nothing.
        var command = resource != null && resource.Lat != null && resource.Long != null
            ? this.CreateOpenMapCommand(new Location(resource.Lat.Value, resource.Long.Value))
            : ReactiveCommand.CreateFromTask(async () =>
            {
                var location = (await Geocoding.GetLocationsAsync(addr)).FirstOrDefault();
                if (location != null)
                {
                    await _map.OpenAsync(location);
                }
            });

        return new ResourceDetailItem
        {
            Name = _resourcesLocalization.Address,
            Value = addr,
            Open = command
        };
    }
}
