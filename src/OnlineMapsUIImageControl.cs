using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Infinity Code/Online Maps/Controls/UI Image")]
public class OnlineMapsUIImageControl : OnlineMapsControlBaseUI<Image>
{
    /// <summary>
    /// Current instance of OnlineMapsUIImageControl.
    /// </summary>
    public static OnlineMapsUIImageControl instance
    {
        // Null whenever the active map control is of a different type.
        get { return OnlineMapsControlBase.instance as OnlineMapsUIImageControl; }
    }

    /// <summary>
    /// Sets the new texture of the UI.Image and apply it to the map.
    /// </summary>
    /// <param name="texture">New texture</param>
    public override void SetTexture(Texture2D texture)
    {
        base.SetTexture(texture);
        // Builds a new sprite over the whole texture, pivot at the bottom-left corner, each time a
        // texture is set.
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }
}
