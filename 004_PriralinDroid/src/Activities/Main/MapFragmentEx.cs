/*
 * Shows defibrillators on a compat map in a child fragment. The map is requested asynchronously,
 * and when it arrives the fragment sets gestures, style and listeners, builds a cluster manager
 * with a custom renderer, and registers itself as the view model's map delegate. Defibrillator
 * lists are turned into cluster items off the UI thread and pushed to the cluster manager on the
 * UI thread. Bound view model properties go through setters that ignore unchanged values and set
 * marker visibility, map type, the placeholder and the user marker. The view model moves the user
 * marker through the delegate methods, and taps are forwarded to the view model or the host
 * context.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Models;
using Priralin.Core.ViewModels.Main;
using Priralin.Droid.Extensions;
using Java.Lang;
using Java.Util.Concurrent;
using MapsCompat.Maps;
using MapsCompat.Model;
using MapsExtended;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using Tormelia.Core.Extended.Extensions;
using Tormelia.Droid.Extended;
using Tormelia.Droid.Extended.Extensions;
using Action = System.Action;
using Color = Android.Graphics.Color;
using MapType = Priralin.Core.Models.MapType;
using Math = System.Math;

namespace Priralin.Droid.Activities.Main;

/// <summary>
/// Every listener interface is implemented by the fragment itself, so all callbacks share its
/// fields; callbacks that run before OnMapReady find _compatMap and _clusterManager null.
/// </summary>
public class MapFragmentEx : BaseMainFragment<MapViewModel>, IMainFragment, IOnMapReady, IMapDelegate,
    ICompatMap.IOnCameraMoveStartedListener,
    IClusterManager.IOnClusterItemClickListener,
    IClusterManager.IOnClusterClickListener,
    ICompatMap.IOnCameraMoveListener,
    ICompatMap.IInfoWindowAdapter,
    ICompatMap.IOnMapClickListener
{
    /// <summary>
    /// Key for the Location attached to the user marker; GetInfoContents reads it back with the
    /// same key.
    /// </summary>
    private const string LocationTagKey = "location_tag";
    /// <summary>
    /// Key for the Defibrillator attached to each cluster item, read back by the click handlers and
    /// RefreshOpeningHours.
    /// </summary>
    private const string DefibrillatorTagKey = "defibrillator_item";
    /// <summary>
    /// Holds the current defibrillator list and its cluster items, even before the map exists, so
    /// OnMapReady can add items that arrived earlier.
    /// </summary>
    private readonly ClusterItemsAdapter _clusterItemsAdapter = new();

    /// <summary>
    /// Single-thread executor, so queued marker refreshes run one at a time in the order they were
    /// submitted.
    /// </summary>
    private IExecutorService? _mapExecutor;
    private SupportMapCompat? _supportMapCompat;
    private ICompatMap? _compatMap;
    private ClusterManagerExtended? _clusterManager;
    private IMarker? _userMarker;
    private View? _placeholderView;

    private bool _showMarkers;

    private bool _showMapFragment;

    private MapType _mapType;

    /// <summary>
    /// Stays true until the first location reaches the delegate. Until then the ShowMapFragment
    /// setter leaves the placeholder alone.
    /// </summary>
    private bool _isFirstTime = true;

    private bool _showMyLocation;

    private bool ShowMarkers
    {
        get => _showMarkers;
        set
        {
            if (_showMarkers == value)
            {
                return;
            }

            _showMarkers = value;
            HandleMarkerVisibility();
        }
    }

    private bool ShowMapFragment
    {
        get => _showMapFragment;
        set
        {
            if (_showMapFragment == value)
            {
                return;
            }

            _showMapFragment = value;
            // Before the first location the placeholder is hidden only by the delayed post in
            // OnCurrentUserLocation.
            if (_placeholderView is not null && !_isFirstTime)
            {
                _placeholderView.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }

    private MapType MapType
    {
        get => _mapType;
        set
        {
            if (_mapType == value)
            {
                return;
            }

            _mapType = value;
            // Before the map is ready the value is only stored, and OnMapReady applies it with
            // SetMapType(MapType).
            if (_compatMap is not null)
            {
                SetMapType(value);
            }
        }
    }

    private bool ShowMyLocation
    {
        get => _showMyLocation;
        set
        {
            if (_showMyLocation == value)
            {
                return;
            }

            _showMyLocation = value;
            // Before the marker exists the value is only stored, and the marker is later created
            // with Visible(ShowMyLocation).
            if (_userMarker is not null)
            {
                _userMarker.IsVisible = value;
            }
        }
    }

    public void OnMapReady(ICompatMap map)
    {
        // The dark style is applied only when the resolved theme is dark; otherwise the map keeps
        // its default style.
        var darkModeOn = ThemeManager.GetCurrentThemeWithSystem(global::Android.App.Application.Context) == ThemeType.DarkTheme;
        if (darkModeOn)
        {
            map.SetMapStyle(MapStyleOptionsFactory.GetMapStyleDark(global::Android.App.Application.Context));
        }

        _compatMap = map;
        // The built-in location layer and its button are off, because the user's position is drawn
        // with its own marker.
        _compatMap.MyLocationEnabled = false;
        _compatMap.UiSettings.MapToolbarEnabled = false;
        _compatMap.UiSettings.SetAllGesturesEnabled(true);
        _compatMap.UiSettings.MyLocationButtonEnabled = false;
        _compatMap.UiSettings.TiltGesturesEnabled = false;
        _compatMap.UiSettings.RotateGesturesEnabled = false;
        _compatMap.UiSettings.ZoomControlsEnabled = false;
        _compatMap.SetOnCameraMoveStartedListener(this);
        _compatMap.SetOnCameraMoveListener(this);
        _compatMap.SetOnMapClickListener(this);

        // Context! assumes the fragment is still attached when the map callback arrives.
        _clusterManager = new ClusterManagerExtended(Context!, map);
        _clusterManager.SetOnClusterItemClickListener(this);
        _clusterManager.SetOnClusterClickListener(this);
        _clusterManager.Renderer.RendererDelegate = new MapRenderer(Context!, map);

        // Items that arrived before the map was ready are added here, because the UI-thread update
        // in the subscription found _clusterManager null then.
        if (ShowMarkers && _clusterItemsAdapter.Length > 0)
        {
            _clusterManager.AddItems(_clusterItemsAdapter.ClusterItems);
            _clusterManager.Cluster();
        }

        // Camera-idle events go to the cluster manager itself.
        map.SetOnCameraIdleListener(_clusterManager);
        SetMapType(MapType);
        // The delegate is assigned last, so OnCurrentUserLocation, which dereferences
        // _clusterManager with !, is only reachable once it exists.
        ViewModel!.MapDelegate = this;
    }

    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        _mapExecutor = Executors.NewSingleThreadExecutor();
        _supportMapCompat = new SupportMapCompat();

        // CommitNow applies the transaction synchronously, so the child map fragment is attached
        // before OnCreate returns.
        ChildFragmentManager
            .BeginTransaction()
            .Replace(Resource.Id.container, _supportMapCompat)
            .Show(_supportMapCompat)
            .CommitNow();
    }

    public override void OnPause()
    {
        base.OnPause();
        // An open user-location tooltip is closed when the fragment pauses.
        if (_userMarker?.IsInfoWindowShown == true)
        {
            _userMarker.HideInfoWindow();
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState) =>
        inflater.Inflate(Resource.Layout.fragment_map, container, false)!;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        _placeholderView = view.FindViewById(Resource.Id.image_view_map_placeholder);
    }

    protected override void TrackEvent(string name, IDictionary<string, string> properties) =>
        Analytics.TrackEvent(name, properties);

    protected override void SetupUserInterface(View view)
    {
        base.SetupUserInterface(view);
        // OnMapReady is called back later with the map; nothing happens if the map fragment was
        // never created.
        _supportMapCompat?.GetMapAsync(this);
    }

    protected override void SetupReactiveSubscriptions(MapViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);

        viewModel.WhenAnyValue(vm => vm.Defibrillators)
            .Subscribe(markers =>
            {
                // The comparison and icon building run on the thread pool. UpdateItems returns
                // false for an unchanged list, which skips reclustering. While markers are hidden
                // the adapter is still updated, so enabling them later shows the latest list.
                Task.Run(() =>
                {
                    if (_clusterItemsAdapter.UpdateItems(markers) is false || ShowMarkers is false) return;
                    // The cluster manager is only touched on the UI thread; if the fragment is
                    // detached, Activity is null and the update is dropped.
                    Activity?.RunOnUiThread(() =>
                    {
                        _clusterManager?.ClearItems();
                        _clusterManager?.AddItems(_clusterItemsAdapter.ClusterItems);
                        _clusterManager?.Cluster();
                    });
                });
            })
            .DisposeWith(disp);

        this.OneWayBind(viewModel, vm => vm.ShowMarkers, v => v.ShowMarkers).DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.ShowMapUI, v => v.ShowMapFragment).DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.MapType, v => v.MapType).DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.ShowMyLocation, v => v.ShowMyLocation).DisposeWith(disp);
    }

    public override void OnDestroy()
    {
        // The delegate is cleared first so the view model stops calling into a fragment whose map
        // is being released.
        if (ViewModel is not null)
        {
            ViewModel.MapDelegate = null;
        }

        if (_clusterManager is not null)
        {
            _clusterManager.ClearItems();
            _clusterManager.SetOnClusterItemClickListener(null);
            _clusterManager.SetOnClusterClickListener(null);
            _clusterManager = null;
        }

        _compatMap?.Dispose();
        _compatMap = null;
        _mapExecutor?.Shutdown();
        _mapExecutor = null;
        _placeholderView = null;
        base.OnDestroy();
    }

    /// <summary>
    /// _compatMap must be non-null here; callers check it or call from OnMapReady.
    /// </summary>
    private void SetMapType(MapType mapType)
    {
        // Terrain, and any unknown value, falls back to the normal map.
        _compatMap!.MapType = mapType switch
        {
            MapType.Street => MapsCompat.Model.MapType.MapTypeNormal,
            MapType.Satellite => MapsCompat.Model.MapType.MapTypeSatellite,
            _ => MapsCompat.Model.MapType.MapTypeNormal
        };
    }

    /// <summary>
    /// Runs on every ShowMarkers change and on every camera move.
    /// </summary>
    private void HandleMarkerVisibility()
    {
        // Hiding clears the drawn items and reclusters to remove their markers; the adapter keeps
        // its items for when markers are shown again.
        if (ShowMarkers is false)
        {
            _clusterManager?.ClearItems();
            _clusterManager?.Cluster();
            return;
        }

        // Without a map there is nothing to draw; OnMapReady adds the items once it exists.
        if (_compatMap is null)
        {
            return;
        }

        // Items are only added when the counts differ. For example, with 40 stored defibrillators
        // and 0 on the map they are added once; while the camera keeps moving with 40 already on
        // the map, nothing is added again. Each queued task replaces the items, so moves that
        // queue several tasks before the first runs still leave each marker once.
        if (_clusterItemsAdapter.Length > 0 && _clusterManager?.ClusterItems.Count != _clusterItemsAdapter.Length)
        {
            // Clearing and adding run on the executor thread, and only the Cluster call is posted
            // back to the UI thread.
            _mapExecutor?.Execute(new Runnable(() =>
            {
                _clusterManager?.ClearItems();
                _clusterManager?.AddItems(_clusterItemsAdapter.ClusterItems);
                Activity?.RunOnUiThread(() => _clusterManager?.Cluster());
            }));
        }
    }

    void IMainFragment.UpdateUIState(MainUIState uiState, MainViewModel mainViewModel)
    {
        // ignored
    }

    void ICompatMap.IOnMapClickListener.OnMapClick(LatLng? point)
    {
        // A tap on the map itself clears the selected marker in the view model.
        ViewModel!.ClearMarker.SafeExecute();
    }

    void ICompatMap.IOnCameraMoveStartedListener.OnCameraMoveStarted(
        ICompatMap.IOnCameraMoveStartedListener.AnimationReason reason)
    {
        // Only gesture-driven moves turn off GPS following; the fragment's own AnimateCamera calls
        // leave it on.
        if (reason == ICompatMap.IOnCameraMoveStartedListener.AnimationReason.Gesture)
        {
            ViewModel!.AutoFollowGps = false;
        }
    }

    void ICompatMap.IOnCameraMoveListener.OnCameraMove()
    {
        HandleMarkerVisibility();
    }

    View? ICompatMap.IInfoWindowAdapter.GetInfoContents(IMarker marker)
    {
        // Only the user marker gets a custom tooltip; other markers get null.
        if (marker != _userMarker)
        {
            return null;
        }

        var view = LayoutInflater.FromContext(Context)!.Inflate(Resource.Layout.map_current_user_marker_tooltip, null)!;
        var latitudeTextView = view.FindViewById<TextView>(Resource.Id.textview_latitude);
        var longitudeTextView = view.FindViewById<TextView>(Resource.Id.textview_longitude);
        var distanceTextView = view.FindViewById<TextView>(Resource.Id.textview_distance);
        var updatedAtTextView = view.FindViewById<TextView>(Resource.Id.textview_updated_at);

        var coord = ViewModel!.GetFormattedCoordinateDescription(marker.Position.Latitude, marker.Position.Longitude);
        var location = marker.GetTag<Location>(LocationTagKey)!;
        // A missing accuracy shows as 0, and the cast truncates, so 12.8 becomes "12 meter".
        var accuracy = location.Accuracy ?? 0.0;
        latitudeTextView.Text = coord.LatitudeDescription;
        longitudeTextView.Text = coord.LongitudeDescription;
        distanceTextView.Text = GetString(Resource.String.current_distance_from_sos, $"{(int)accuracy} meter");
        // The timestamp is shown in local time as 24-hour HH:mm.
        updatedAtTextView.Text = GetString(Resource.String.current_distance_update_at,
            location.Timestamp.ToLocalTime().ToString("HH:mm"));
        return view;
    }

    View? ICompatMap.IInfoWindowAdapter.GetInfoWindow(IMarker marker)
    {
        // Returning null here leaves the frame to the map, and GetInfoContents supplies the inner
        // view.
        return null;
    }

    bool IClusterManager.IOnClusterItemClickListener.OnClusterItemClick(ClusterItem? item)
    {
        // Returns true to consume the tap after asking the view model to show that defibrillator.
        var defibrillator = item!.GetTag<Defibrillator>(DefibrillatorTagKey);
        ViewModel?.ShowMarker.SafeExecute(defibrillator);
        return true;
    }

    bool IClusterManager.IOnClusterClickListener.OnClusterClick(ICluster? cluster)
    {
        // When the context is not a fragment host, false is returned and the tap is not consumed.
        if (Context is not IMainFragmentHost host)
        {
            return false;
        }

        // The defibrillators tagged on all items in the cluster are ordered by the view model
        // before the list is shown.
        var array = MapViewModel.GetDefibrillatorsOrderList(cluster!.Items.Select(i => i.GetTag<Defibrillator>(DefibrillatorTagKey)));
        host.ShowDefibrillatorList(array);
        return true;
    }

    void IMapDelegate.RefreshOpeningHours()
    {
        // Recomputes each item's open state. CreateMarkers registered one icon per state, so the
        // new state selects which icon is drawn.
        foreach (var item in _clusterItemsAdapter.ClusterItems)
        {
            var defibrillator = item.GetTag<Defibrillator>(DefibrillatorTagKey);
            item.CurrentState = (int)defibrillator!.IsOpen();
        }
    }

    void IMapDelegate.OnCurrentUserLocation(Location location, bool moveCamera)
    {
        var position = new LatLng(location.Latitude, location.Longitude);

        // On the first location the camera jumps to zoom 16 without animation, and the user marker
        // is created in its own collection, with this fragment as its tooltip adapter.
        if (_isFirstTime)
        {
            _isFirstTime = false;

            _compatMap?.MoveCamera(CameraUpdateFactory.NewLatLngZoom(position, 16));

            var markerCollection = _clusterManager!.MarkerManager.NewCollection();
            markerCollection.SetInfoWindowAdapter(this);

            var options = new MarkerOptions();
            options.SetPosition(position)
                   .SetTitle(GetString(Resource.String.map_current_user_location_description))
                   .Visible(ShowMyLocation)
                   .SetZIndex(20.0f);

            _userMarker = markerCollection.AddMarker(options);

            // The placeholder is hidden 300 ms later, and only when the map view exists. The null
            // check covers OnDestroy having cleared the field by then.
            if (_supportMapCompat?.MapView is not null)
            {
                new Handler(Looper.MainLooper!).PostDelayed(() =>
                {
                    if (_placeholderView is null)
                    {
                        return;
                    }

                    _placeholderView.Visibility = ViewStates.Gone;
                }, 300);
            }
        }
        else
        {
            // Later updates only move the marker; the camera animates to zoom 16 only when
            // moveCamera is true.
            _userMarker!.Position = position;
            if (moveCamera)
            {
                _compatMap!.AnimateCamera(
                    CameraUpdateFactory.NewLatLngZoom(position, 16));
            }
        }

        // The tag is replaced on every update so the tooltip shows the newest accuracy and time.
        _userMarker.AddTag(LocationTagKey, location);

        // Showing an open tooltip again rebuilds its contents from the new tag.
        if (_userMarker.IsInfoWindowShown)
        {
            _userMarker.ShowInfoWindow();
        }
    }

    private class ClusterItemsAdapter
    {
        /// <summary>
        /// Both properties fall back to empty arrays, so readers never see null.
        /// </summary>
        public ClusterItem[] ClusterItems => _clusterItems ?? global::System.Array.Empty<ClusterItem>();
        public Defibrillator[] Defibrillators => _defibrillators ?? global::System.Array.Empty<Defibrillator>();
        public int Length => ClusterItems.Length;
        private ClusterItem[] _clusterItems = global::System.Array.Empty<ClusterItem>();
        private Defibrillator[] _defibrillators = global::System.Array.Empty<Defibrillator>();


        /// <summary>
        /// Null counts as an empty list. An equal list returns false and changes nothing; otherwise
        /// both arrays are replaced as a whole, never changed in place, and true is returned.
        /// </summary>
        public bool UpdateItems(Defibrillator[]? items)
        {
            items ??= global::System.Array.Empty<Defibrillator>();
            if (items.AreListEquals(Defibrillators, false))
            {
                return false;
            }

            _defibrillators = items;
            _clusterItems = CreateMarkers(items);
            return true;
        }

        public void Clear() => UpdateItems(global::System.Array.Empty<Defibrillator>());

        /// <summary>
        /// Each item gets the site position, its defibrillator tag, one icon per open status and
        /// its current status as the starting state.
        /// </summary>
        private static ClusterItem[] CreateMarkers(IReadOnlyCollection<Defibrillator> items)
        {
            var list = new List<ClusterItem>(items.Count);
            foreach (var def in items)
            {
                var clusterItem = new ClusterItem
                {
                    Position = new LatLng(def.SiteLatitude, def.SiteLongitude)
                };

                clusterItem.AddTag(DefibrillatorTagKey, def);

                var icons = new BitmapDescriptorBuilder()
                    .AddIcon((int)OpenStatus.Open, OpenStatus.Open.ToResourceMarkerId(), null)
                    .AddIcon((int)OpenStatus.Closed, OpenStatus.Closed.ToResourceMarkerId(), null)
                    .AddIcon((int)OpenStatus.Schedule, OpenStatus.Schedule.ToResourceMarkerId(), null)
                    .Build();
                clusterItem.SetIcons(icons);
                clusterItem.CurrentState = (int)def.IsOpen();
                list.Add(clusterItem);
            }

            return list.ToArray();
        }
    }
}


/// <summary>
/// Draws clusters with an icon that shows the number of items, and leaves single items to the
/// default rendering.
/// </summary>
public class MapRenderer : IClusterRendererDelegate
{
    private readonly MapsExtended.UI.IconGenerator? _iconGenerator;
    private readonly ICompatMap _map;

    public MapRenderer(Context context, ICompatMap map)
    {
        _map = map;
        _iconGenerator = new MapsExtended.UI.IconGenerator(context);
        var view = LayoutInflater.FromContext(context)!.Inflate(Resource.Layout.map_marker_cluster, null);
        _iconGenerator.SetContentView(view);
    }

    /// <summary>
    /// Two or more items form a cluster, so a group of 2 shows a count icon while a lone item shows
    /// its own marker.
    /// </summary>
    public bool ShouldRenderAsCluster(IClusterRenderer? renderer, ICluster? cluster) => cluster!.Size >= 2;

    /// <summary>
    /// The item callbacks return false and change nothing.
    /// </summary>
    public bool OnClusterItemRendered(IClusterRenderer? renderer, ClusterItem? clusterItem, IMarker? marker) => false;

    public bool OnBeforeClusterItemRendered(IClusterRenderer? renderer, ClusterItem? clusterItem,
        MarkerOptions? markerOptions) => false;

    public bool OnClusterItemUpdated(IClusterRenderer? render, ClusterItem? clusterItem, IMarker? marker) => false;

    /// <summary>
    /// Sets the count icon and returns true; OnClusterUpdated does the same for a marker that
    /// already exists.
    /// </summary>
    public bool OnBeforeClusterRendered(IClusterRenderer? renderer, ICluster? cluster, MarkerOptions? markerOptions)
    {
        markerOptions!.SetIcon(GetDescriptorForCluster(cluster));
        return true;
    }

    public bool OnClusterUpdated(IClusterRenderer? renderer, ICluster? cluster, IMarker? marker)
    {
        marker!.SetIcon(GetDescriptorForCluster(cluster));
        return true;
    }

    private IBitmapDescriptor? GetDescriptorForCluster(ICluster? cluster)
    {
        // The icon text is the cluster size, for example "5"; if no bitmap is produced, the
        // descriptor is null.
        var bitmap = _iconGenerator!.MakeIcon(cluster!.Size.ToString());
        if (bitmap is not null)
        {
            return BitmapDescriptorFactory.FromBitmap(bitmap);
        }

        return null;
    }
}
