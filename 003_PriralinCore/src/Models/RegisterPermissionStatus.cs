/*
 * Turns a single location PermissionStatus into the flags a caller reads: whether permission is
 * usable and whether to send the user to settings.
 */
using Microsoft.Maui.ApplicationModel;

namespace Priralin.Core.Models
{
    public record RegisterPermissionStatus(
            PermissionStatus LocationStatus
        )
    {
        public bool HaveAllPermission => HaveLocationPermission;

        /// <summary>
        /// Restricted counts as having permission; Unknown and other statuses leave both this flag
        /// and ShouldShowSettings false.
        /// </summary>
        public bool HaveLocationPermission => LocationStatus is
            PermissionStatus.Granted or
            PermissionStatus.Restricted;
        
        public bool ShouldShowSettings => LocationStatus is
            PermissionStatus.Denied or
            PermissionStatus.Disabled;
    }
}
