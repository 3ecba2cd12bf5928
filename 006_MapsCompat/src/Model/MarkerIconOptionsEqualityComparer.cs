/*
 * Value equality for MarkerIconOptions over all six icon settings, so options built separately
 * with identical settings count as one dictionary key.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Util;

namespace MapsCompat.Model
{
    public class MarkerIconOptionsEqualityComparer : IEqualityComparer<MarkerIconOptions>
    {
        public static MarkerIconOptionsEqualityComparer Instance { get; } = new MarkerIconOptionsEqualityComparer();

        /// <summary>
        /// The constructor is private, so Instance is the only comparer.
        /// </summary>
        private MarkerIconOptionsEqualityComparer()
        {
        }

        public bool Equals(MarkerIconOptions x, MarkerIconOptions y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;

            return x.IconId == y.IconId &&
                   x.BackgroundId == y.BackgroundId &&
                   Nullable.Equals(x.IconTintColor, y.IconTintColor) &&
                   Nullable.Equals(x.BackgroundTintColor, y.BackgroundTintColor) &&
                   Equals(x.IconPadding, y.IconPadding) &&
                   Equals(x.Size, y.Size);
        }

        public int GetHashCode(MarkerIconOptions obj)
        {
            // Combines the same six fields as Equals, so equal options hash alike; obj must not be
            // null.
            return HashCode.Combine(obj.IconId, obj.BackgroundId, obj.IconTintColor, obj.BackgroundTintColor, obj.IconPadding, obj.Size);
        }
    }
}
