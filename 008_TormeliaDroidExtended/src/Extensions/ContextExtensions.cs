/*
 * Reads two pixel sizes from a context: the system status bar height, looked up through the
 * platform dimension resource and cached, and the theme's action bar size. Each method returns 0
 * when its value cannot be found.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using Android.Content;
    using Android.Util;

    public static class ContextExtensions
    {
        public static int GetStatusBarHeight(this Context self)
        {
            if (_statusBarHeight.HasValue)
            {
                return _statusBarHeight.Value;
            }

            var id = self.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (id > 0)
            {
                _statusBarHeight = self.Resources.GetDimensionPixelSize(id);
            }

            return _statusBarHeight ?? 0;
        }

        public static int GetActionbarSize(this Context self)
        {
            var typedVal = new TypedValue();
            if (self.Theme?.ResolveAttribute(global::Android.Resource.Attribute.ActionBarSize, typedVal, true) ?? false)
            {
                return TypedValue.ComplexToDimensionPixelSize(typedVal.Data, self.Resources.DisplayMetrics);
            }

            return 0;
        }

        /// <summary>
        /// Shared by all contexts; it stays null when the lookup fails, so a failed lookup is tried
        /// again on the next call.
        /// </summary>
        static int? _statusBarHeight = null;
    }
}
