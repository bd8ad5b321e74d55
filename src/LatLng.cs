/*
 * A latitude and longitude pair in degrees. DistanceTo turns the two differences and both
 * latitudes into radians and returns metres on a sphere of mean Earth radius.
 */
using System;

public class LatLng
{
    private const double earthRadiusMeters = 6371000;

    public double Latitude;
    public double Longitude;

    public LatLng(double latitude, double longitude)
    {
        this.Latitude = latitude;
        this.Longitude = longitude;
    }

    /// <summary>
    /// Great-circle distance in metres (haversine formula).
    /// </summary>
    public double DistanceTo(LatLng other)
    {
        double deltaLatitude = ToRadians(other.Latitude - Latitude);
        double deltaLongitude = ToRadians(other.Longitude - Longitude);
        double a = Math.Pow(Math.Sin(deltaLatitude / 2), 2) +
                   Math.Cos(ToRadians(Latitude)) * Math.Cos(ToRadians(other.Latitude)) * Math.Pow(Math.Sin(deltaLongitude / 2), 2);
        // Example: from (0, 0) to (1, 0), a = sin²(0.5°) ≈ 7.615e-5, so the result is 2 × 6371000
        // × asin(0.0087265) ≈ 111,195 m.
        return 2 * earthRadiusMeters * Math.Asin(Math.Sqrt(a));
    }

    private static double ToRadians(double degrees)
    {
        return degrees * Math.PI / 180;
    }
}
