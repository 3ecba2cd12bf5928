/*
 * Registers the visibility converter and the menu-item command binders with the Splat service
 * locator, from the static constructor.
 */
namespace Tormelia.Droid.Extended.RxPlatformExtensions
{
    using Android.Views;

    using ReactiveUI;

    using Splat;


    /// <summary>
    /// Helper class for static initialization of RxUI related things.
    /// </summary>
    public static class RxAppEx
    {
        static RxAppEx()
        {
            Splat.Locator.CurrentMutable.Register(() => new VisibilityConverter(), typeof(IBindingTypeConverter));
            Splat.Locator.CurrentMutable.Register(() => new AndroidCommandBindersEx(), typeof(ICreatesCommandBinding));
        }

        /// <summary>
        /// Has no body; calling it makes the static constructor run, so call it before any bindings
        /// are created.
        /// </summary>
        public static void Init()
        {
        }
    }
}
