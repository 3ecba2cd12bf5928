// Stand-in for MAUI Essentials Placemark: only what Map needs to build its address query.

namespace Microsoft.Maui.Devices.Sensors;

public class Placemark
{
    public Location? Location { get; set; }
    public string? CountryName { get; set; }
    public string? PostalCode { get; set; }
    public string? Thoroughfare { get; set; }
    public string? Locality { get; set; }
    public string? AdminArea { get; set; }

    /// <summary>"Thoroughfare Locality AdminArea PostalCode CountryName", URI-escaped.</summary>
    internal string GetEscapedAddress()
    {
        var address = $"{Thoroughfare} {Locality} {AdminArea} {PostalCode} {CountryName}";
        return Uri.EscapeDataString(address);
    }
}
