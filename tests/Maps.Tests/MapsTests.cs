using Android.App;
using Android.Graphics;
using AndroidStandIn;
using MapsCompat;
using MapsCompat.Extensions;
using MapsCompat.Maps;
using MapsCompat.Model;
using MapsExtended;
using MapsExtended.Google;
using Xunit;
using Gms = Android.Gms.Maps.Model;
using GoogleMap = Android.Gms.Maps.GoogleMap;

namespace Maps.Tests;

public class MapsTests
{
    private static readonly LatLng Oslo = new(59.91, 10.75);

    [Fact]
    public void CompatMarkerPositionIconAndVisibilityReachTheNativeMarker()
    {
        var (map, native) = NewMap();
        var first = Bitmap.CreateBitmap(2, 2, Bitmap.Config.Argb8888);
        var second = Bitmap.CreateBitmap(3, 3, Bitmap.Config.Argb8888);
        var options = new MarkerOptions();
        options.SetPosition(Oslo).SetIcon(BitmapDescriptorFactory.FromBitmap(first));

        var marker = map.AddMarker(options);
        // Single holds because the map is new, so this AddMarker made the only native marker.
        var nativeMarker = native.Markers.Single();
        Assert.Same(first, nativeMarker.Icon!.Bitmap);

        // All three setters must act on the native marker captured above, not produce a new one.
        marker.Position = new LatLng(60.39, 5.32);
        marker.SetIcon(BitmapDescriptorFactory.FromBitmap(second));
        marker.IsVisible = false;

        Assert.Equal(new Gms.LatLng(60.39, 5.32), nativeMarker.Position);
        Assert.Same(second, nativeMarker.Icon!.Bitmap);
        Assert.False(nativeMarker.Visible);
    }

    [Fact]
    public void NearItemsClusterAtLowZoomAndSplitWhenZoomedIn()
    {
        var (native, _, near, far) = ClusteredAtZoom5();

        // At zoom 5 the three near items form one cluster and the far item renders alone, giving
        // one "3 items" and one "item" marker. Order makes the check independent of marker order.
        Assert.Equal(["3 items", "item"], native.Markers.Select(m => m.Title).Order());
        // Items inside a cluster get no marker of their own.
        Assert.All(near, i => Assert.Null(i.Marker));
        Assert.Equal(far.Position, far.Marker!.Position);

        // Zooming in by gesture to 16 separates the near items, so each of the four items gets its
        // own marker and no cluster marker is left.
        native.MoveByGesture(new Gms.LatLng(59.91, 10.75), 16);

        Assert.Equal(4, native.Markers.Count);
        Assert.All(near, i => Assert.Equal(i.Position, i.Marker!.Position));
    }

    [Fact]
    public void ClusterAndItemMarkerClicksReachTheirListeners()
    {
        var (native, manager, near, far) = ClusteredAtZoom5();
        var listener = new Clicks();
        manager.SetOnClusterClickListener(listener);
        manager.SetOnClusterItemClickListener(listener);
        // The native marker's Tag holds the compat marker, which is how the far item's native
        // marker is found among all of them.
        var farMarker = native.Markers.Single(m => m.Tag == (Java.Lang.Object)far.Marker!);

        // The only other marker at zoom 5 is the cluster of the three near items.
        native.ClickMarker(native.Markers.Single(m => m != farMarker));
        native.ClickMarker(farMarker);

        // Compared as sets, since the cluster's items come back in no promised order.
        Assert.Equal(near.ToHashSet(), listener.Cluster!.Items.ToHashSet());
        Assert.Same(far, listener.Item);
    }

    [Fact]
    public void CameraMovedWithNoOffsetToAnotherZoomCentresOnThePosition()
    {
        var (map, native) = NewMap();
        map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(Oslo, 5));
        var east = new LatLng(59.91, 11.75);

        // The camera starts at zoom 5 over Oslo. With a zero offset the move to zoom 10 must
        // centre on east itself, one degree of longitude east of the start.
        map.MoveCameraWithOffset(east, new Point(0, 0), 10);

        Assert.Equal(10, native.CameraPosition.Zoom);
        Assert.Equal(11.75, native.CameraPosition.Target.Longitude, 0.001);
    }

    [Fact]
    public void LocationHelperKeepsBothPositionsInStep()
    {
        // The constructor converts the compat LatLng into the native one, so both views of the
        // position agree from the start.
        var helper = new GoogleMaps.LocationHelper(Oslo);
        Assert.Equal(new Gms.LatLng(59.91, 10.75), helper.NativePosition);

        // UpdateLocation gives false when the position equals the current one and true when it
        // changes it.
        Assert.False(helper.UpdateLocation(new LatLng(59.91, 10.75)));
        Assert.True(helper.UpdateLocation(new LatLng(60, 11)));
        Assert.Equal(new Gms.LatLng(60, 11), helper.NativePosition);

        // The native overload must flow back into the compat Position as well.
        helper.UpdateLocation(new Gms.LatLng(61, 12));
        Assert.Equal(new LatLng(61, 12), helper.Position);
    }

    private static (ICompatMap Map, GoogleMap Native) NewMap()
    {
        GoogleMaps.GoogleMaps.Init();
        MapsExtendedGoogle.Init();
        // The ready callback is registered before OnCreate, and Idle drains queued work so
        // Ready.Map is set before it is read below.
        var (_, lifecycle) = MapFactory.CreateMapView(Application.Context);
        var ready = new Ready();
        lifecycle.GetMapAsync(ready);
        lifecycle.OnCreate(null);
        AndroidHost.Idle();
        return (ready.Map!, (GoogleMap)ready.Map!.NativeMap);
    }

    /// <summary>
    /// Three items around Oslo and one in Tromsø, clustered after the camera settles at zoom 5.
    /// </summary>
    private static (GoogleMap Native, ClusterManagerExtended Manager, ClusterItem[] Near, ClusterItem Far) ClusteredAtZoom5()
    {
        var (map, native) = NewMap();
        ClusterItem[] near = [new() { Position = Oslo }, new() { Position = new(59.915, 10.76) }, new() { Position = new(59.92, 10.74) }];
        var far = new ClusterItem { Position = new(69.65, 18.96) };
        var manager = new ClusterManagerExtended(Application.Context, map);
        // Titles gives cluster markers and single-item markers titles that the tests can tell
        // apart.
        manager.Renderer.RendererDelegate = new Titles();
        manager.AddItems([.. near, far]);
        // The manager is made the camera-idle listener before the camera moves, and Idle then lets
        // clustering and rendering finish before the tuple is returned.
        map.SetOnCameraIdleListener(manager);
        map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(Oslo, 5));
        AndroidHost.Idle();
        return (native, manager, near, far);
    }

    private sealed class Ready : IOnMapReady
    {
        public ICompatMap? Map { get; private set; }

        public void OnMapReady(ICompatMap map) => Map = map;
    }

    private sealed class Titles : IClusterRendererDelegate
    {
        /// <summary>
        /// Two or more items render as a cluster, so a lone item never becomes a cluster marker.
        /// </summary>
        public bool ShouldRenderAsCluster(IClusterRenderer renderer, ICluster cluster) => cluster.Size >= 2;

        public bool OnBeforeClusterItemRendered(IClusterRenderer renderer, ClusterItem clusterItem, MarkerOptions markerOptions)
            => markerOptions.SetTitle("item") != null;

        public bool OnBeforeClusterRendered(IClusterRenderer renderer, ICluster cluster, MarkerOptions markerOptions)
            => markerOptions.SetTitle($"{cluster.Size} items") != null;

        public bool OnClusterItemRendered(IClusterRenderer renderer, ClusterItem clusterItem, IMarker marker) => false;
        public bool OnClusterItemUpdated(IClusterRenderer renderer, ClusterItem clusterItem, IMarker marker) => false;
        public bool OnClusterUpdated(IClusterRenderer renderer, ICluster cluster, IMarker marker) => false;
    }

    private sealed class Clicks : IClusterManager.IOnClusterClickListener, IClusterManager.IOnClusterItemClickListener
    {
        public ICluster? Cluster { get; private set; }
        public ClusterItem? Item { get; private set; }

        /// <summary>
        /// Stores the clicked cluster and returns true, since the assignment yields the non-null
        /// argument.
        /// </summary>
        public bool OnClusterClick(ICluster cluster) => (Cluster = cluster) != null;

        public bool OnClusterItemClick(ClusterItem item) => (Item = item) != null;
    }
}
