/*
 * Tests DefaultMarkerIconCache and BitmapDescriptorBuilder against a substituted descriptor
 * factory. The constructor initialises MapsCompat with a factory whose FromBitmap returns a fresh
 * substitute on each call. Each Put therefore yields a distinct descriptor that Same and Received
 * can tell apart. The other configuration parts are null.
 */
using Android.Graphics;
using Android.Util;
using MapsCompat;
using MapsCompat.Model;
using NSubstitute;
using Xunit;

namespace Priralin.Droid.Tests;

public class MapsTests
{
    private readonly DefaultMarkerIconCache _cache = new();

    public MapsTests()
    {
        var factory = Substitute.For<IBitmapDescriptorFactory>();
        factory.FromBitmap(default!).ReturnsForAnyArgs(_ => Substitute.For<IBitmapDescriptor>());
        MapsCompat.MapsCompat.Init(new NativeMapsConfiguration(null!, null!, null!, factory, null!));
    }

    /// <summary>
    /// Every field is fixed except the icon id, so two Options() calls build separate but equal
    /// keys and only the id tells them apart.
    /// </summary>
    private static MarkerIconOptions Options(int icon = 1) => new(icon, 2)
        { IconTintColor = Color.Rgb(1, 2, 3), BackgroundTintColor = Color.Rgb(4, 5, 6), IconPadding = new Rect(1, 2, 3, 4), Size = new Size(8, 8) };

    private static Bitmap Bitmap(int side = 8) => Android.Graphics.Bitmap.CreateBitmap(side, side, Android.Graphics.Bitmap.Config.Argb8888!);

    [Fact]
    public void EqualOptionsGetTheCachedDescriptor()
    {
        var descriptor = _cache.Put(Options(), Bitmap());

        Assert.Same(descriptor, _cache.Get(Options()));
        Assert.Null(_cache.Get(Options(icon: 3)));
    }

    [Fact]
    public void ReplacedEntryIsDisposed()
    {
        var old = _cache.Put(Options(), Bitmap());
        var replacement = _cache.Put(Options(), Bitmap());

        old.Received().Dispose();
        Assert.Same(replacement, _cache.Get(Options()));
    }

    [Fact]
    public void LeastRecentlyUsedIsEvictedPastTenMegabytes()
    {
        // An ARGB 8888 bitmap uses 4 bytes a pixel, so 1024 × 1024 is 4 MiB. Three entries pass
        // the ten megabyte limit, which evicts icon 1, the least recently used, while icon 3
        // stays.
        for (var icon = 1; icon <= 3; icon++)
        {
            _cache.Put(Options(icon), Bitmap(1024));
        }

        Assert.Null(_cache.Get(Options(1)));
        Assert.NotNull(_cache.Get(Options(3)));
    }

    [Fact]
    public void BuilderKeepsTheLastIconPerState()
    {
        // State 1 is added twice, so the builder keeps the later options object and two states
        // remain.
        var last = new MarkerIconOptions(5, 0);
        var states = new BitmapDescriptorBuilder()
            .AddIcon(1, 10, Color.Rgb(1, 1, 1))
            .AddIcon(2, 20, 21, Color.Rgb(2, 2, 2), Color.Rgb(3, 3, 3))
            .AddIcon(1, last)
            .Build().ToDictionary(s => s.State, s => s.MarkerIconOptions);

        Assert.Equal(2, states.Count);
        Assert.Same(last, states[1]);
        Assert.Equal((20, 21, Color.Rgb(2, 2, 2), Color.Rgb(3, 3, 3)),
            (states[2].IconId, states[2].BackgroundId, states[2].IconTintColor, states[2].BackgroundTintColor));
    }
}
