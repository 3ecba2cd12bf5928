/*
 * Provides view holders for single-line and two-line Material list items. Each Create inflates its
 * layout into the parent without attaching it, and the constructors look up the icon and primary
 * text views, plus the secondary text view for two-line items, by id.
 */
namespace Tormelia.Droid.Extended.Lists
{
    using Android.Graphics.Drawables;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;

    using AndroidX.RecyclerView.Widget;

    public class SingleLineItemViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object; this path skips the view
        /// lookups, so Icon and TextView stay null.
        /// </summary>
        protected SingleLineItemViewHolder(nint javaReference, JniHandleOwnership transfer) 
            : base(javaReference, transfer)
        {
        }

        public SingleLineItemViewHolder(View itemView) : base(itemView)
        {
            Icon = itemView.FindViewById<ImageView>(Resource.Id.mtrl_list_item_icon);
            TextView = itemView.FindViewById<TextView>(Resource.Id.mtrl_list_item_text);
        }

        public ImageView Icon { get; }

        public TextView TextView { get; }

        /// <summary>
        /// Lets callers attach any object to the holder; the holder itself never reads it.
        /// </summary>
        public object Tag { get; set; }

        public static SingleLineItemViewHolder Create(ViewGroup parent)
        {
            return new (LayoutInflater.From(parent.Context).Inflate(Resource.Layout.material_list_item_single_line, parent, false));
        }
    }

    public class TwoLineItemViewHolder : SingleLineItemViewHolder
    {
        protected TwoLineItemViewHolder(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public TwoLineItemViewHolder(View itemView) 
            : base(itemView)
        {
            Secondary = itemView.FindViewById<TextView>(Resource.Id.mtrl_list_item_secondary_text);
        }

        public TextView Secondary { get; }

        /// <summary>
        /// Hides the base Create, so calling Create through the single-line type still yields a
        /// single-line holder.
        /// </summary>
        public new static TwoLineItemViewHolder Create(ViewGroup parent)
        {
            return new (LayoutInflater.From(parent.Context).Inflate(Resource.Layout.material_list_item_two_line, parent, false));
        }
    }
}
