// Stand-in for Unity's Graphic and MaskableGraphic: colour and material as plain values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;
        private Material _material;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        public virtual Material material
        {
            get => _material ??= new Material();
            set => _material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
