// Stand-in for Unity's UI Image: a sprite and a colour.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
