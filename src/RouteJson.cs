/*
 * Plain classes whose field names match the JSON keys, so a deserializer fills them by name. A
 * route holds its overview polyline, bounding box and legs, and each leg holds a distance, a
 * duration and steps with their own polylines.
 */
using System.Collections.Generic;

/// <summary>
/// The parts of a Google Directions reply that the app reads.
/// </summary>
public class RouteJson
{
    public string status;
    public List<Route> routes;

    public class Route
    {
        public Polyline overview_polyline;
        public Bounds bounds;
        public List<Leg> legs;
    }

    public class Bounds
    {
        public Coordinate northeast;
        public Coordinate southwest;
    }

    public class Coordinate
    {
        public double lat;
        public double lng;
    }

    public class Leg
    {
        public Value distance;
        public Value duration;
        public List<Step> steps;
    }

    public class Value
    {
        /// <summary>
        /// In Google Directions replies this is metres for a distance and seconds for a duration.
        /// </summary>
        public int value;
    }

    public class Step
    {
        public Polyline polyline;
    }

    public class Polyline
    {
        public string points;
    }
}
