using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace MapsExtended.UI;

/// <summary>
/// Draws a content view into a bitmap after writing the text into its TextView (the view itself or the first
/// one inside it); without a content view a plain TextView is drawn.
/// </summary>
public class IconGenerator(Context context)
{
    private View? _contentView;

    public void SetContentView(View? contentView) => _contentView = contentView;

    /// <summary>
    /// Null when the view measures to nothing.
    /// </summary>
    public Bitmap? MakeIcon(string text)
    {
        var view = _contentView ??= new TextView(context);
        if (FindTextView(view) is { } textView)
        {
            textView.Text = text;
        }

        var unspecified = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
        view.Measure(unspecified, unspecified);
        if (view.MeasuredWidth == 0 || view.MeasuredHeight == 0)
        {
            return null;
        }

        view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);
        var bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);
        view.Draw(new Canvas(bitmap));
        return bitmap;
    }

    private static TextView? FindTextView(View view) => view switch
    {
        TextView textView => textView,
        ViewGroup group => Enumerable.Range(0, group.ChildCount)
            .Select(i => group.GetChildAt(i) is { } child ? FindTextView(child) : null)
            .FirstOrDefault(t => t != null),
        _ => null,
    };
}
