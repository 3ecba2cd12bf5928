/*
 * Converts a dp value to pixels using the context's display metrics; the integer variant
 * truncates, so 3 dp at density 1.5 gives 4.5 and then 4.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using Android.Content;
    using Android.Util;

    public static class NumberExtensions
    {
        public static double DpToPixels(this int self, Context context)
            => TypedValue.ApplyDimension(ComplexUnitType.Dip, self, context.Resources.DisplayMetrics);

        public static int DpToPixelsI(this int self, Context context)
            => (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, self, context.Resources.DisplayMetrics);
    }
}
