// Stand-in for the Unity UI (UnityEngine.UI) and the empty SceneManagement and EventSystems namespaces.
using System;

// A namespace exists for `using` only with a type in it; the scripts use none of theirs.
namespace UnityEngine.SceneManagement
{
    internal static class namespace_marker { }
}

namespace UnityEngine.EventSystems
{
    internal static class namespace_marker { }
}

namespace UnityEngine.UI
{
    // Plain: each graphic keeps its values. Without a material of its own a graphic answers the one
    // default material that all graphics share, as Unity's UI does.
    public abstract class Graphic : UnityEngine.MonoBehaviour
    {
        static Material default_material;
        Color graphic_color = Color.white;
        Material graphic_material;
        public virtual Color color { get => graphic_color; set => graphic_color = value; }
        public virtual Material material
        {
            get => graphic_material ?? (default_material ??= new Material { name = "Default UI Material" });
            set => graphic_material = value;
        }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string text_value = "";
        public virtual string text { get => text_value; set => text_value = value; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }
}
