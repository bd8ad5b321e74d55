/// <summary>
/// The trip's start and end points, null until set; the host's origen and destino commands write
/// them directly.
/// </summary>
public static class MapManager
{
    public static LatLng OriginCoordinates;
    public static LatLng DestinationCoordinates;
}
