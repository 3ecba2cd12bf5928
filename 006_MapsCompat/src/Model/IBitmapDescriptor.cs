using System;

namespace MapsCompat.Model;

/// <summary>
/// An icon handle made by the provider's factory; disposing it releases the native icon.
/// </summary>
public interface IBitmapDescriptor : IDisposable
{
}
