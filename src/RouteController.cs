/*
 * Decodes an encoded polyline and draws it as one map line of (longitude, latitude) pairs. The
 * list is kept so RemoveRoute can remove that same line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RouteController : MonoBehaviour
{
    [SerializeField]
    private OnlineMaps map;

    private List<(double lng, double lat)> route;

    public void SetRouteOnMap(string encodedPolyline)
    {
        route = DecodePolyline.DecodePolylinePoints(encodedPolyline).Select(point => (point.Longitude, point.Latitude)).ToList();
        map.lines.Add(route);
    }

    public void RemoveRoute()
    {
        map.lines.Remove(route);
    }
}
