/*
 * Lists a fixed array of defibrillators, inflating one row per item with the site name and an
 * open-status icon drawn over a colored circle. Taps are published as an observable of the tapped
 * item. The click subscription is made once per created view holder rather than on every bind, and
 * it reads the item the holder currently shows, so a recycled row reports its latest bound item.
 * Dispose completes the observable and ends all click subscriptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.View;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Droid.Extensions;
using Tormelia.Droid.Extended.Extensions;
using Tormelia.Droid.Extended.Graphics;

namespace Priralin.Droid.Activities.Main
{
    public class DefibrillatorAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The array is used as given, and ItemCount reads its Length, so it must not be null.
        /// </summary>
        private readonly Defibrillator[] _items;
        private readonly LayoutInflater _layoutInflater;
        /// <summary>
        /// Emits the tapped item from the row click handlers. It is completed in Dispose, so
        /// subscribers receive completion before the click subscriptions end.
        /// </summary>
        private readonly Subject<Defibrillator> _onItemSelected = new();
        private readonly CompositeDisposable _compositeDisposable = new();

        public DefibrillatorAdapter(Defibrillator[] items, Context context)
        {
            _items = items;
            _layoutInflater = LayoutInflater.FromContext(context);
        }

        /// <summary>
        /// AsObservable hides the subject, so callers can only subscribe and cannot push items.
        /// </summary>
        public IObservable<Defibrillator> OnItemSelected => _onItemSelected.AsObservable();

        public override int ItemCount => _items.Length;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _onItemSelected.OnCompleted();
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast holds because OnCreateViewHolder creates only ViewHolder instances.
            var viewHolder = (ViewHolder)holder;
            viewHolder.Bind(_items[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = _layoutInflater.Inflate(Resource.Layout.item_defibrillator, parent, false);
            var vh = new ViewHolder(itemView);

            // Selecting the holder instead of its item defers reading Item until the click. After
            // the holder is rebound to another position, the new item is reported. These
            // subscriptions live in the adapter-wide composite until the adapter is disposed.
            vh.ItemView.WhenClick()
                .Select(_ => vh)
                .Subscribe(viewHolder => _onItemSelected.OnNext(viewHolder.Item))
                .DisposeWith(_compositeDisposable);
            return vh;
        }

        private class ViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView _titleTextView;
            private readonly ImageView _statusImageView;
            private readonly ColorCircleDrawable _colorCircleDrawable;

            /// <summary>
            /// Constructor for the Android runtime when it wraps an existing Java object; it leaves
            /// the view fields unset.
            /// </summary>
            private ViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(
                javaReference,
                transfer)
            {
            }

            public ViewHolder(View itemView) : base(itemView)
            {
                _titleTextView = itemView.FindViewById<TextView>(Resource.Id.item_site_title_text_view);
                _statusImageView = itemView.FindViewById<ImageView>(Resource.Id.item_site_status_image_view);
                // One drawable per holder is set as the background once; Bind only changes its
                // Color.
                _colorCircleDrawable = new ColorCircleDrawable();
                ViewCompat.SetBackground(_statusImageView, _colorCircleDrawable);
            }

            public Defibrillator Item { get; private set; }

            public void Bind(Defibrillator item)
            {
                // Item is stored so the adapter's click handler can report it.
                Item = item;
                _titleTextView.Text = item.SiteName;
                // The open status is computed once and drives both the icon and the circle color.
                var openStatus = item.IsOpen();
                _statusImageView.SetImageResource(openStatus.ToResourceId());
                _colorCircleDrawable.Color = openStatus.GetColor();
            }
        }
    }
}
