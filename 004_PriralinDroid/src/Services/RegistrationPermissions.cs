/*
 * Checks and requests the location permissions that registration needs, and publishes the status
 * found after each request to subscribers on the ReactiveUI main-thread scheduler. The permissions
 * checked come from MAUI's LocationWhenInUse definition, while requests go through a nested
 * permission type that asks for coarse and fine location. Checking is synchronous and reads the
 * current grant state every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Microsoft.Maui.ApplicationModel;
using ReactiveUI;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Permission = Android.Content.PM.Permission;

namespace Priralin.Droid.Services;

public class RegistrationPermissions : IRegistrationPermissions
{
    private readonly Context _context;
    private readonly string[] _locationPermissions;

    /// <summary>
    /// ScheduledSubject delivers each OnNext through RxApp.MainThreadScheduler, so
    /// WhenStatusChanged observers run on the UI thread.
    /// </summary>
    private readonly ScheduledSubject<RegisterPermissionStatus> _whenStatusChanged =
        new(RxApp.MainThreadScheduler);

    public RegistrationPermissions(Context context)
    {
        _context = context;
        // Only the Android permission names are kept from the MAUI tuples; the runtime flag is
        // dropped.
        _locationPermissions = new LocationWhenInUse().RequiredPermissions.Select(p => p.androidPermission).ToArray();
    }

    public IObservable<RegisterPermissionStatus> WhenStatusChanged => _whenStatusChanged.AsObservable();

    public RegisterPermissionStatus PermissionsStatus()
    {
        return new RegisterPermissionStatus(CheckStatus(_locationPermissions));
    }

    public async Task<RegisterPermissionStatus> RequestPermissionsAsync()
    {
        // The request's own result is ignored; the status is re-read from the grant state and
        // pushed even when nothing changed.
        await Permissions.RequestAsync<RegistrationPermissionRequest>();
        var res = PermissionsStatus();
        _whenStatusChanged.OnNext(res);
        return res;
    }

    /// <summary>
    /// All-or-nothing: the first permission not granted returns Denied at once, and an empty list
    /// returns Granted.
    /// </summary>
    private PermissionStatus CheckStatus(IEnumerable<string> permissions)
    {
        // The branch depends on the app's target SDK, not the device's. Apps targeting 23 or later
        // use ContextCompat, and older targets use PermissionChecker.
        var targetsMOrHigher = _context.ApplicationInfo!.TargetSdkVersion >= BuildVersionCodes.M;

        foreach (var perm in permissions)
        {
            var status = PermissionStatus.Granted;

            if (targetsMOrHigher)
            {
                if (ContextCompat.CheckSelfPermission(_context, perm) != Permission.Granted)
                    status = PermissionStatus.Denied;
            }
            else
            {
                var result = PermissionChecker.CheckSelfPermission(_context, perm);
                if (result != PermissionChecker.PermissionGranted)
                    status = PermissionStatus.Denied;
            }


            if (status != PermissionStatus.Granted) return PermissionStatus.Denied;
        }

        return PermissionStatus.Granted;
    }

    private static bool HasApiLevel(BuildVersionCodes versionCode)
    {
        return Build.VERSION.SdkInt >= versionCode;
    }

    private class RegistrationPermissionRequest : BasePlatformPermission
    {
        public RegistrationPermissionRequest()
        {
            var requiredPermissions = new List<(string androidPermission, bool isRuntime)>
            {
                (Android.Manifest.Permission.AccessCoarseLocation, true),
                (Android.Manifest.Permission.AccessFineLocation, true)
            };

            RequiredPermissions = requiredPermissions.ToArray();
        }

        public override (string androidPermission, bool isRuntime)[] RequiredPermissions { get; }
    }
}
