// Stand-in for Unity's legacy UI Text: the string it shows.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
