using System.Collections.Generic;

/// <summary>
/// Google's encoded polyline format: each value is the difference from the previous point, at 1e-5
/// degrees, written in 5-bit chunks.
/// </summary>
public static class DecodePolyline
{
    public static List<LatLng> DecodePolylinePoints(string encodedPoints)
    {
        List<LatLng> points = new List<LatLng>();
        int index = 0;
        int latitude = 0;
        int longitude = 0;

        while (index < encodedPoints.Length)
        {
            latitude += NextValue(encodedPoints, ref index);
            longitude += NextValue(encodedPoints, ref index);
            points.Add(new LatLng(latitude / 1e5, longitude / 1e5));
        }

        return points;
    }

    private static int NextValue(string encodedPoints, ref int index)
    {
        int result = 0;
        int shift = 0;
        int chunk;
        do
        {
            chunk = encodedPoints[index++] - 63;
            result |= (chunk & 0x1f) << shift;
            shift += 5;
        } while (chunk >= 0x20);

        return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
    }
}
