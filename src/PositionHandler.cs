/*
 * Computes the great-circle distance and the initial bearing between two positions given in
 * degrees, treating the earth as a sphere of radius 6371 km and converting each angle to radians
 * through ToRadian first.
 */
using System;

namespace Assets.Scripts
{
    /// <summary>Great-circle measures between two positions.</summary>
    public class PositionHandler
    {
        private const double EarthRadiusInKilometers = 6371.0;

        /// <summary>The haversine distance, in km for DistanceType.Kilometers.</summary>
        public double CalculateDistance(Position source, Position destination, DistanceType type)
        {
            double dLat = ToRadian(destination.Latitude - source.Latitude);
            double dLon = ToRadian(destination.Longitude - source.Longitude);
            // a is the haversine of the central angle; 2·atan2(√a, √(1−a)) turns it into that
            // angle in radians, and multiplying by the radius gives km, e.g. one degree of
            // latitude gives about 111.2 km.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadian(source.Latitude)) * Math.Cos(ToRadian(destination.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusInKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>The initial bearing from source to destination, in degrees clockwise from north, in [0, 360).</summary>
        public double CalculateBearing(Position source, Position destination)
        {
            double lat1 = ToRadian(source.Latitude);
            double lat2 = ToRadian(destination.Latitude);
            double dLon = ToRadian(destination.Longitude - source.Longitude);
            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            // Atan2 gives -180 to 180 degrees; adding 360 and taking % 360 maps that to [0, 360),
            // so -90 (due west) becomes 270.
            return (Math.Atan2(y, x) * 180 / Math.PI + 360) % 360;
        }

        private static double ToRadian(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
