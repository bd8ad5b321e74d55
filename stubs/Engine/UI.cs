// Stand-in for Unity's UI widgets (namespace UnityEngine.UI): only the values the scripts read and write.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { public string text = string.Empty; }
    public class InputField : MonoBehaviour { public string text = string.Empty; }
    public class Image : MonoBehaviour { public Sprite sprite; public Color color = Color.white; }
    public class RawImage : MonoBehaviour { public Texture texture; }
    public class Dropdown : MonoBehaviour { public int value; }
}
