/*
 * Draws a filled, anti-aliased circle of one colour centred in the drawable's bounds, with a
 * radius of half the smaller side, recomputed whenever the bounds change. The colour setter
 * redraws only on an actual change, and alpha and colour filter are applied to the same paint.
 */
namespace Tormelia.Droid.Extended.Graphics
{
    using Android.Graphics;
    using Android.Graphics.Drawables;

    using System;

    public class ColorCircleDrawable : Drawable
    {
        int _radius;
        readonly Paint _paint = new (PaintFlags.AntiAlias);
        /// <summary>
        /// Reported as translucent whatever the colour or alpha.
        /// </summary>
        public override int Opacity { get; } = (int)Format.Translucent;

        public ColorCircleDrawable()
        {
        }

        public ColorCircleDrawable(Color color)
        {
            _paint.Color = color;
        }

        public Color Color
        {
            get => this._paint.Color;
            set
            {
                if (this._paint.Color == value)
                {
                    return;
                }

                this._paint.Color = value;
                this.InvalidateSelf();
            }
        }

        public override void Draw(Canvas canvas)
        {
            var bounds = this.Bounds;
            canvas.DrawCircle(bounds.CenterX(), bounds.CenterY(), this._radius, this._paint);
        }

        protected override void OnBoundsChange(Rect bounds)
        {
            base.OnBoundsChange(bounds);

            // For bounds 40 by 30 the radius is 30 / 2 = 15; null bounds give a radius of 0.
            this._radius = (int)(Math.Min(bounds?.Width() ?? 0, bounds?.Height() ?? 0) / 2f);
        }

        public override void SetAlpha(int alpha) => this._paint.Alpha = alpha;

        public override void SetColorFilter(ColorFilter colorFilter) => this._paint.SetColorFilter(colorFilter);
    }
}
