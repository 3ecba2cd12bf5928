/*
 * Holds numeric latitude and longitude alongside their text descriptions and the CoordinateFormat
 * they were written in, as an immutable record compared by value.
 */
namespace Priralin.Core.Models
{
    public record FormattedCoordinateDescription
    {
        /// <summary>
        /// Stores every argument unchanged, with no range check on latitude or longitude and no
        /// null check on the descriptions.
        /// </summary>
        public FormattedCoordinateDescription(Services.CoordinateFormat format, string latitudeDescription, string longitudeDescription, double latitude, double longitude)
        {
            Format = format;
            LatitudeDescription = latitudeDescription;
            LongitudeDescription = longitudeDescription;
            Latitude = latitude;
            Longitude = longitude;
        }
        public Services.CoordinateFormat Format { get; }
        public double Latitude { get; }
        public double Longitude { get; }
        public string LatitudeDescription { get; }
        public string LongitudeDescription { get; }
    }
}
