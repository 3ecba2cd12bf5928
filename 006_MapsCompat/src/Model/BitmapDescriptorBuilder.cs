/*
 * Collects marker icon options per integer state and turns them into an array of
 * BitmapStateDescriptor. Every AddIcon overload builds a MarkerIconOptions and funnels into the
 * one that stores it. Each overload returns the builder, so calls can chain.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using MapsCompat.Extensions;
using IconDictionary = System.Collections.Generic.Dictionary<int, MapsCompat.Model.BitmapStateDescriptor>;

namespace MapsCompat.Model
{
    /// <summary>Builds <see cref="BitmapStateDescriptor[]"/> from multiple states</summary>
    public class BitmapDescriptorBuilder
    {
        /// <summary>
        /// Keyed by state, so adding the same state twice keeps only the last options; for example,
        /// AddIcon(1, a) followed by AddIcon(1, b) leaves just b for state 1.
        /// </summary>
        private readonly IconDictionary _icons = new IconDictionary();

        /// <summary>Add colored icon to marker</summary>
        public BitmapDescriptorBuilder AddIcon(int state, int icon, Android.Graphics.Color? tintColor)
        {
            // A background id of 0 means no background, since MarkerIconOptions applies padding
            // and background only when BackgroundId > 0.
            return AddIcon(state, new MarkerIconOptions(icon, 0)
                {IconTintColor = tintColor});
        }

        /// <summary>Add colored icon and colored background to marker</summary>
        public BitmapDescriptorBuilder AddIcon(int state, int icon, int background, Android.Graphics.Color? iconColor, Android.Graphics.Color? backgroundColor)
        {
            return AddIcon(state, new MarkerIconOptions(icon, background)
                {IconTintColor=iconColor, BackgroundTintColor = backgroundColor});
        }

        /// <summary>Add icon with <see cref="MarkerIconOptions"/></summary>
        public BitmapDescriptorBuilder AddIcon(int state, MarkerIconOptions iconOptions)
        {
            _icons[state] = new BitmapStateDescriptor(state, iconOptions);
            return this;
        }

        /// <summary>Convert to an array</summary>
        public BitmapStateDescriptor[] Build()
        {
            // An empty builder yields an empty array. Callers should match elements by State
            // rather than rely on their position.
            return _icons.Values.ToArray();
        }
    }
}
