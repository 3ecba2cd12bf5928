/*
 * Tints a drawable through the compat wrapper and returns the wrapped drawable, which callers
 * should use in place of the original.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using Android.Graphics;
    using Android.Graphics.Drawables;

    using AndroidX.Core.Graphics.Drawable;

    public static class DrawableExtensions
    {
        /// <summary>
        /// Casts the Color to its packed int form and delegates to the int overload.
        /// </summary>
        public static Drawable SetCompatTint(this Drawable self, Color color)
            => self.SetCompatTint((int)color);

        public static Drawable SetCompatTint(this Drawable self, int color)
        {
            var newIcon = DrawableCompat.Wrap(self);
            DrawableCompat.SetTint(newIcon, color);

            return newIcon;
        }
    }
}
