// Stand-in for Unity's asset classes: Sprite, Texture, Texture2D, Material (plain values, no pixels).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        /// <summary>
        /// Only the size is kept here; Unity's constructor also allocates pixel storage.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;
    }
}
