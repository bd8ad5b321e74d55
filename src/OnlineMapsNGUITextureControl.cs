using System;
using UnityEngine;

[AddComponentMenu("Infinity Code/Online Maps/Controls/NGUI Texture")]
[Serializable]
public class OnlineMapsNGUITextureControl : OnlineMapsControlBase2D
{
    /// <summary>
    /// This function is called when you click on the map.
    /// </summary>
    /// <param name="position">Touch position</param>
    /// <param name="lng">Return longitude position</param>
    /// <param name="lat">Return latitude position</param>
    /// <returns>If the map was clicked - true, if not - false.</returns>
    public override bool GetCoords(Vector2 position, out double lng, out double lat)
    {
        lng = lat = 0;
        return false;
    }
}
