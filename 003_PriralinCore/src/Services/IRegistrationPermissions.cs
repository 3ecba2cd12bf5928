/*
 * Registration permission state: read it now, request the permissions, or observe each change.
 */
using Priralin.Core.Models;

namespace Priralin.Core.Services;

public interface IRegistrationPermissions
{
    IObservable<RegisterPermissionStatus> WhenStatusChanged { get; }

    RegisterPermissionStatus PermissionsStatus();

    Task<RegisterPermissionStatus> RequestPermissionsAsync();
}
