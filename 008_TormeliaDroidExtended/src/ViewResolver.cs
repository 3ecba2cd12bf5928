namespace Tormelia.Droid.Extended
{
    using System;
    using System.Collections.Concurrent;

    using Android.App;

    /// <summary>
    /// Which activity shows which view model, for navigation by view-model type.
    /// </summary>
    public static class ViewResolver
    {
        private static readonly ConcurrentDictionary<Type, Type> Activities = new();

        /// <summary>
        /// A later registration for the same view model replaces the earlier one.
        /// </summary>
        public static void RegisterActivity<TViewModel, TActivity>()
            where TActivity : Activity
        {
            Activities[typeof(TViewModel)] = typeof(TActivity);
        }

        /// <summary>
        /// The activity registered for this view-model type, or null when there is none.
        /// </summary>
        public static Type? GetActivityType(Type viewModelType)
        {
            return Activities.TryGetValue(viewModelType, out var activityType) ? activityType : null;
        }
    }
}
