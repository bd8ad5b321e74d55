using System;
using UnityEngine;

[AddComponentMenu("Infinity Code/Online Maps/Controls/Texture")]
[RequireComponent(typeof(MeshRenderer))]
[Serializable]
public class OnlineMapsTextureControl : OnlineMapsControlBase3D
{
    /// <summary>
    /// The current instance of OnlineMapsTextureControl.
    /// </summary>
    public static OnlineMapsTextureControl instance
    {
        get { return OnlineMapsControlBase.instance as OnlineMapsTextureControl; }
    }

    /// <summary>
    /// Determines the coordinates of the clicked spot on map
    /// </summary>
    /// <param name="position">Position</param>
    /// <param name="lng">Longitude</param>
    /// <param name="lat">Latitude</param>
    /// <returns>Result of determining the coordinates</returns>
    public override bool GetCoords(Vector2 position, out double lng, out double lat)
    {
        lng = lat = 0;

        RaycastHit hit;

        // The ray reaches 100000 units; on a miss the method returns false with lng and lat still
        // 0.
        if (!cl.Raycast(activeCamera.ScreenPointToRay(position), out hit, 100000)) return false;

        // Without a material texture there is nothing to map the hit onto, so it counts as a miss.
        if (rendererInstance == null || rendererInstance.sharedMaterial == null || rendererInstance.sharedMaterial.mainTexture == null) return false;

        Vector2 textureCoord = hit.textureCoord;
        float zoomCoef = map.zoomCoof;
        // Moves the UV origin to the texture centre, giving -0.5..0.5 scaled by zoomCoef; e.g. u =
        // 0.75 with zoomCoef 1 gives 0.25.
        textureCoord.x = (textureCoord.x - 0.5f) * zoomCoef;
        textureCoord.y = (textureCoord.y - 0.5f) * zoomCoef;
        // Map size counted in 256-pixel tiles; e.g. width 1024 gives 4, so an offset of 0.25
        // shifts one tile.
        int w = map.width / 256;
        int h = map.height / 256;

        double tileX, tileY;
        map.GetTilePosition(out tileX, out tileY);
        

        tileX += textureCoord.x * w;
        // Subtracted because texture V grows upward while tile Y grows downward.
        tileY -= textureCoord.y * h;

        map.projection.TileToCoordinates(tileX, tileY, map.zoom, out lng, out lat);

        return true;
    }

    /// <summary>
    /// Sets the new texture of the plane and apply it to the map.
    /// </summary>
    /// <param name="texture">New texture</param>
    public override void SetTexture(Texture2D texture)
    {
        base.SetTexture(texture);
        GetComponent<Renderer>().sharedMaterial.mainTexture = texture;
    }
}
