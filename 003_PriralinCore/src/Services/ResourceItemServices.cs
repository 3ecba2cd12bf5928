/*
 * Gathers the dialler, e-mail, map and browser services and the resource texts, all handed in
 * through the constructor, into one read-only object for a help resource's actions.
 */
using Priralin.Core.Localization;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Priralin.Core.Services;

/// <summary>
/// The platform services a help resource's actions use: dialling, e-mail, maps and the browser.
/// </summary>
public class ResourceItemServices
{
    /// <summary>
    /// Each argument is stored as given, with no null check, so a null only shows up when its
    /// property is used.
    /// </summary>
    public ResourceItemServices(
        IPhoneDialer phoneDialer,
        IEmail email,
        IMap map,
        IBrowser browser,
        IResourcesLocalization resourcesLocalization)
    {
        PhoneDialer = phoneDialer;
        Email = email;
        Map = map;
        Browser = browser;
        ResourcesLocalization = resourcesLocalization;
    }

    /// <summary>
    /// The properties are get-only, so the set of services is fixed once the object is built.
    /// </summary>
    public IPhoneDialer PhoneDialer { get; }
    public IEmail Email { get; }
    public IMap Map { get; }
    public IBrowser Browser { get; }
    public IResourcesLocalization ResourcesLocalization { get; }
}
