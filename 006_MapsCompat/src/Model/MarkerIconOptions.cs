using Android.Graphics;
using Android.Util;

namespace MapsCompat.Model
{
    /// <summary>Collects icon parameters</summary>
    public sealed class MarkerIconOptions
    {
        /// <summary>
        /// A backgroundId of 0 means the icon is drawn without a background.
        /// </summary>
        public MarkerIconOptions(int iconId, int backgroundId)
        {
            IconId = iconId;
            BackgroundId = backgroundId;
        }

        public int IconId { get; }
        public int BackgroundId { get; }

        /// <summary>
        /// Null leaves the icon colors unchanged.
        /// </summary>
        public Color? IconTintColor { get; set; }

        public Color? BackgroundTintColor { get; set; }

        /// <summary>
        /// <para>This field used only when make icon with background (when <see cref="BackgroundId"/> > 0).</para>
        /// <para>Sets paddings for icon (inside background if exist).</para>
        /// </summary>
        public Rect IconPadding { get; set; }

        /// <summary>
        /// <para>Set target size of output Bitmapdescriptor</para>
        /// <para>Icon will be scaled to fit set size, and output image will be set size, icon will be centered</para>
        /// <para>If not set, size will be calculated to fit icon with background and paddings, nothing will be scaled</para>
        /// </summary>
        public Size Size { get; set; }
    }
}
