using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Infinity Code/Online Maps/Controls/UI RawImage")]
public class OnlineMapsUIRawImageControl : OnlineMapsControlBaseUI<RawImage>
{
    /// <summary>
    /// Current instance of OnlineMapsUIRawImageControl.
    /// </summary>
    public static OnlineMapsUIRawImageControl instance
    {
        // Null whenever the active map control is of a different type.
        get { return OnlineMapsControlBase.instance as OnlineMapsUIRawImageControl; }
    }

    /// <summary>
    /// Sets the new texture of the UI.RawImage and apply it to the map.
    /// </summary>
    /// <param name="texture">New texture</param>
    public override void SetTexture(Texture2D texture)
    {
        base.SetTexture(texture);
        // RawImage takes the texture directly, so no sprite is created here.
        image.texture = texture;
    }
}
