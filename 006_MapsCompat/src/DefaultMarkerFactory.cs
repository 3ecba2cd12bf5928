/*
 * Renders marker icons into bitmaps by configuring one reusable ImageView from the options,
 * measuring and laying it out off-screen, then drawing it onto a new transparent ARGB bitmap. The
 * same view serves every call, so each property is either set from the options or reset, which
 * keeps settings from one icon out of the next.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MapsCompat.Model;

namespace MapsCompat;

public class DefaultMarkerFactory : IMarkerFactory
{
    /// <summary>
    /// Shared across calls and mutated by MakeIcon, so calls should not overlap.
    /// </summary>
    private readonly ImageView _imageView;

    public DefaultMarkerFactory(Context context)
    {
        _imageView = new ImageView(context);
        // Center scaling keeps the drawable at its natural size inside the view rather than
        // stretching it.
        _imageView.SetScaleType(ImageView.ScaleType.Center);
    }

    public Bitmap? MakeIcon(MarkerIconOptions markerIconOptions)
    {
        _imageView.SetBackgroundResource(markerIconOptions.BackgroundId);
        _imageView.SetImageResource(markerIconOptions.IconId);

        if (markerIconOptions.BackgroundTintColor != null)
        {
            _imageView.BackgroundTintList = ColorStateList.ValueOf(markerIconOptions.BackgroundTintColor.Value);
        }
        else
        {
            _imageView.BackgroundTintList = null;
        }

        if (markerIconOptions.IconTintColor != null)
        {
            _imageView.ImageTintList = ColorStateList.ValueOf(markerIconOptions.IconTintColor.Value);
        }
        else
        {
            _imageView.ImageTintList = null;
        }

        if (markerIconOptions.IconPadding != null)
        {
            SetPadding(_imageView, markerIconOptions.IconPadding);
        }
        else
        {
            _imageView.SetPadding(0, 0, 0, 0);
        }

        // With a Size, the view is measured to exactly that many pixels, e.g. 48 by 48; without
        // one, the unspecified spec lets it take the size its background, image and padding ask
        // for.
        if (markerIconOptions.Size != null)
        {
            _imageView.LayoutParameters = new ViewGroup.LayoutParams(markerIconOptions.Size.Width, markerIconOptions.Size.Height);
            var widthSpec = View.MeasureSpec.MakeMeasureSpec(markerIconOptions.Size.Width, MeasureSpecMode.Exactly);
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(markerIconOptions.Size.Height, MeasureSpecMode.Exactly);
            _imageView.Measure(widthSpec, heightSpec);
        }
        else
        {
            var unspecified = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            _imageView.Measure(unspecified, unspecified);
        }

        var width = _imageView.MeasuredWidth;
        var height = _imageView.MeasuredHeight;
        // Layout has to follow measurement so Draw uses the measured bounds, and the bitmap takes
        // the same width and height.
        _imageView.Layout(0, 0, width, height);
        var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
        if (bitmap == null)
        {
            return null;
        }
        // Starts from transparent so anything the background does not cover stays see-through.
        bitmap.EraseColor(Android.Graphics.Color.Transparent);
        var canvas = new Canvas(bitmap);
        _imageView.Draw(canvas);
        return bitmap;
    }

    private static void SetPadding(View view, Rect padding)
    {
        view.SetPadding(padding.Left, padding.Top, padding.Right, padding.Bottom);
    }
}
