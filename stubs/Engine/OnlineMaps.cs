// Stand-in for the Online Maps map renderer: a map that holds its centre, zoom, markers and drawn
// lines, a Web Mercator projection, and the control base classes. It draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
    public int width = 1024, height = 1024;
    public int zoom = 10;
    public float zoomCoof = 1;
    public double longitude, latitude;
    public readonly OnlineMapsProjection projection = new OnlineMapsProjection();
    public readonly List<OnlineMapsMarker> markers = new List<OnlineMapsMarker>();
    /// <summary>Drawn lines, each a list of (longitude, latitude) points.</summary>
    public readonly List<List<(double lng, double lat)>> lines = new List<List<(double lng, double lat)>>();

    /// <summary>Tile position of the map's centre at the current zoom.</summary>
    public void GetTilePosition(out double x, out double y) => projection.CoordinatesToTile(longitude, latitude, zoom, out x, out y);

    void Start() => GetComponent<OnlineMapsControlBase>()?.SetTexture(new Texture2D(width, height) { name = "map" });
}

/// <summary>Web Mercator: at zoom z the world is 2^z tiles wide and high.</summary>
public class OnlineMapsProjection
{
    public void CoordinatesToTile(double lng, double lat, int zoom, out double tx, out double ty)
    {
        double n = 1 << zoom, rad = lat * Math.PI / 180;
        tx = (lng + 180) / 360 * n;
        ty = (1 - Math.Log(Math.Tan(rad) + 1 / Math.Cos(rad)) / Math.PI) / 2 * n;
    }

    public void TileToCoordinates(double tx, double ty, int zoom, out double lng, out double lat)
    {
        double n = 1 << zoom;
        lng = tx / n * 360 - 180;
        lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * ty / n))) * 180 / Math.PI;
    }
}

public class OnlineMapsMarker
{
    public double longitude, latitude;
    public string label;
}

public class OnlineMapsControlBase : MonoBehaviour
{
    public static OnlineMapsControlBase instance;
    public OnlineMaps map => GetComponent<OnlineMaps>();

    protected void Awake() => instance = this;

    public virtual void SetTexture(Texture2D texture) { }

    public virtual bool GetCoords(Vector2 position, out double lng, out double lat)
    {
        lng = lat = 0;
        return false;
    }
}

public class OnlineMapsControlBase2D : OnlineMapsControlBase { }

public class OnlineMapsControlBase3D : OnlineMapsControlBase
{
    public Collider cl => GetComponent<Collider>();
    public Camera activeCamera => Camera.main;
    public Renderer rendererInstance => GetComponent<Renderer>();
}

public class OnlineMapsControlBaseUI<T> : OnlineMapsControlBase2D where T : Component
{
    public T image => GetComponent<T>();
}
