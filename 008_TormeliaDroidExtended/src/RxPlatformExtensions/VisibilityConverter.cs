/*
 * Converts booleans to Android view visibility for ReactiveUI bindings: true becomes Visible, and
 * false becomes Invisible when the hint is VisibilityHint.Invisible, otherwise Gone.
 */
namespace Tormelia.Droid.Extended.RxPlatformExtensions
{
    using System;

    using Android.Views;

    using ReactiveUI;

    using Splat;

    class VisibilityConverter : IBindingTypeConverter, IEnableLogger
    {
        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (fromType == typeof(bool) && toType == typeof(ViewStates))
            {
                // A high affinity for bool to ViewStates lets ReactiveUI pick this converter for
                // that pair; every other pair gets 0, so it is never chosen for them.
                return 100;
            }

            return 0;
        }

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            var hidden = GetHideState(conversionHint);

            if (from is bool boolean)
            {
                result = boolean ? ViewStates.Visible : hidden;
                return true;
            }

            // Any non-boolean input, including null, is rejected with a null result.
            result = null;
            return false;
        }

        static ViewStates GetHideState(object conversionHint)
        {
            if (conversionHint is VisibilityHint visibilityHint)
            {
                return visibilityHint switch
                {
                    VisibilityHint.Invisible => ViewStates.Invisible,
                    _ => ViewStates.Gone
                };
            }

            return ViewStates.Gone;
        }
    }
}
