// Stand-in for AndroidX.Transitions and AndroidX.Core's view helpers (ViewCompat, TextViewCompat,
// OneShotPreDrawListener). Transitions are not animated: the scene changes at once; the last transition started
// on a scene root is kept for the host to see. A pre-draw listener runs on the main looper, before the next
// frame would be drawn.
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.Transitions
{
    public abstract class Transition : Java.Lang.Object
    {
        public long Duration { get; private set; } = -1;

        public Transition SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }
    }

    public class TransitionSet : Transition
    {
    }

    public class AutoTransition : TransitionSet
    {
    }

    public static class TransitionManager
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ViewGroup, Transition> Started = new();

        public static void BeginDelayedTransition(ViewGroup sceneRoot) => BeginDelayedTransition(sceneRoot, new AutoTransition());

        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition? transition)
            => Started.AddOrUpdate(sceneRoot, transition ?? new AutoTransition());

        /// <summary>Not AndroidX API: the transition last begun on a scene root.</summary>
        public static Transition? LastTransition(ViewGroup sceneRoot) => Started.TryGetValue(sceneRoot, out var transition) ? transition : null;
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static void SetBackground(Android.Views.View view, Drawable? background) => view.Background = background;
    }

    public sealed class OneShotPreDrawListener : Java.Lang.Object
    {
        private OneShotPreDrawListener()
        {
        }

        public static OneShotPreDrawListener Add(Android.Views.View view, Java.Lang.IRunnable runnable)
        {
            new Handler(Looper.MainLooper).Post(runnable);
            return new OneShotPreDrawListener();
        }
    }
}

namespace AndroidX.Core.Widget
{
    public static class TextViewCompat
    {
        public static void SetAutoSizeTextTypeUniformWithConfiguration(TextView textView, int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit)
        {
            if (autoSizeMinTextSize <= 0 || autoSizeMaxTextSize < autoSizeMinTextSize || autoSizeStepGranularity <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("Invalid auto-size configuration");
            }
        }
    }
}
