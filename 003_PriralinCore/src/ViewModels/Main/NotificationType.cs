/*
 * Kind of main-screen notification, either plain information or a warning.
 */
namespace Priralin.Core.ViewModels.Main;

public enum NotificationType
{
    Info,
    Warning,
}
