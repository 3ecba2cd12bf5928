using Android.App;
using Priralin.Core.Dto;
using Color = Android.Graphics.Color;

namespace Priralin.Droid.Extensions;

public static class OpenStatusExtensions
{
    public static int ToResourceMarkerId(this OpenStatus status) => status switch
    {
        OpenStatus.Open => Resource.Drawable.ic_marker_open,
        OpenStatus.Closed => Resource.Drawable.ic_marker_closed,
        _ => Resource.Drawable.ic_marker_schedule,
    };

    /// <summary>
    /// The list shows one glyph for every status, on a circle of the status colour.
    /// </summary>
    public static int ToResourceId(this OpenStatus status) => Resource.Drawable.ic_defibrillator;

    public static Color GetColor(this OpenStatus status) => Application.Context.Resources!.GetColor(status switch
    {
        OpenStatus.Open => Resource.Color.open,
        OpenStatus.Closed => Resource.Color.closed,
        _ => Resource.Color.warning,
    });
}
