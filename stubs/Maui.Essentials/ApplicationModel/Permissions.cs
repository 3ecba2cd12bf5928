// Stand-in for MAUI Essentials Permissions, PermissionStatus and PermissionException (Android
// build). Grants are per Android permission in Microsoft.Maui.Essentials.PhoneState; a request
// records a PhoneAction.PermissionRequest and asks PhoneState.AnswerPermissionRequest, like the
// system dialog would ask the user.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel;

public enum PermissionStatus
{
    Unknown = 0,
    Denied = 1,
    Disabled = 2,
    Granted = 3,
    Restricted = 4,
    Limited = 5
}

public class PermissionException : UnauthorizedAccessException
{
    public PermissionException(string message) : base(message)
    {
    }
}

public static class Permissions
{
    public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().CheckStatusAsync();

    public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
        new TPermission().RequestAsync();

    internal static async Task EnsureGrantedOrRestrictedAsync<TPermission>() where TPermission : BasePermission, new()
    {
        var status = await new TPermission().CheckStatusAsync().ConfigureAwait(false);
        if (status != PermissionStatus.Granted && status != PermissionStatus.Restricted)
            throw new PermissionException($"{typeof(TPermission).Name} permission was not granted: {status}");
    }

    public abstract class BasePermission
    {
        public abstract Task<PermissionStatus> CheckStatusAsync();

        public abstract Task<PermissionStatus> RequestAsync();
    }

    public abstract class BasePlatformPermission : BasePermission
    {
        public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions { get; }

        /// <summary>Granted when every required Android permission is granted, otherwise Denied.</summary>
        public override Task<PermissionStatus> CheckStatusAsync()
        {
            if (RequiredPermissions == null || RequiredPermissions.Length == 0)
                return Task.FromResult(PermissionStatus.Granted);

            // MAUI on Android throws PermissionException here for a permission that is not
            // declared in the app manifest; this stub has no manifest and decides only by the
            // grants in PhoneState.
            foreach (var (androidPermission, _) in RequiredPermissions)
            {
                if (!PhoneState.IsPermissionGranted(androidPermission))
                    return Task.FromResult(PermissionStatus.Denied);
            }

            return Task.FromResult(PermissionStatus.Granted);
        }

        public override async Task<PermissionStatus> RequestAsync()
        {
            if (await CheckStatusAsync().ConfigureAwait(false) == PermissionStatus.Granted)
                return PermissionStatus.Granted;

            var runtimePermissions = RequiredPermissions.Where(p => p.isRuntime).Select(p => p.androidPermission).ToArray();
            if (runtimePermissions.Length == 0)
                return PermissionStatus.Granted;

            return DoRequest(runtimePermissions).All(granted => granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
        }

        /// <summary>The system dialog: already granted permissions stay granted, the rest get the user's answer.</summary>
        internal static bool[] DoRequest(string[] permissions)
        {
            var results = permissions
                .Select(p => PhoneState.IsPermissionGranted(p) || PhoneState.AnswerPermissionRequest(p))
                .ToArray();
            for (var i = 0; i < permissions.Length; i++)
                PhoneState.SetPermission(permissions[i], results[i]);

            PhoneState.Record(PhoneAction.PermissionRequest, string.Join(",", permissions),
                string.Join(",", permissions.Where((_, i) => results[i])));
            return results;
        }
    }

    public class LocationWhenInUse : BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new[] { (PhoneState.AccessCoarseLocation, true), (PhoneState.AccessFineLocation, true) };

        /// <summary>Both granted: Granted; the user may keep only coarse (approximate): Restricted.</summary>
        public override async Task<PermissionStatus> RequestAsync()
        {
            if (await CheckStatusAsync().ConfigureAwait(false) == PermissionStatus.Granted)
                return PermissionStatus.Granted;

            var results = DoRequest(new[] { PhoneState.AccessCoarseLocation, PhoneState.AccessFineLocation });
            return results.Count(granted => granted) switch
            {
                2 => PermissionStatus.Granted,
                1 => PermissionStatus.Restricted,
                _ => PermissionStatus.Denied
            };
        }
    }
}
