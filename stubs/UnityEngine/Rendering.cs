// Stand-in for Unity's renderers, sorting layers, canvases and canvas groups: plain values, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask
    }

    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int> { { "Default", 0 } };

        public static int NameToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _ids.Count;
                _ids[name] = id;
            }
            return id;
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// A unit cube at the object's position, whatever the sprite or scale, whereas Unity
        /// computes world bounds from the drawn geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);

        public Material material
        {
            get => _material ??= new Material();
            set => _material = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public int frontSortingLayerID { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingLayerID { get; set; }
        public int backSortingOrder { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Canvas : Behaviour
    {
        public int sortingLayerID { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}
