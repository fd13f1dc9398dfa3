// Stand-in for Unity's Camera: an orthographic camera looking along +z, screen size from Screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first enabled camera, whatever its tag; Unity's Camera.main takes only a
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        private float UnitsPerPixel => 2f * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                p.x + (position.x - pixelWidth / 2f) * UnitsPerPixel,
                p.y + (position.y - pixelHeight / 2f) * UnitsPerPixel,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                (position.x - p.x) / UnitsPerPixel + pixelWidth / 2f,
                (position.y - p.y) / UnitsPerPixel + pixelHeight / 2f,
                position.z - p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));
    }
}
