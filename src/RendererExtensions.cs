/*
 * Checks whether a renderer's bounds overlap an orthographic camera's view rectangle, which is
 * centred on the camera position; only x and y are compared.
 */
namespace com.RalleVel
{
    using UnityEngine;

    public static class RendererExtensions
    {
        /// <summary>
        /// Whether the renderer's bounds overlap the orthographic camera's view rectangle.
        /// </summary>
        public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
        {
            Vector3 cameraPosition = camera.transform.position;
            float halfHeight = camera.orthographicSize;
            // Half width follows the pixel aspect: for example, size 5 at 1920x1080 gives 8.89.
            // The Max keeps a zero pixel height from dividing by zero.
            float halfWidth = halfHeight * camera.pixelWidth / Mathf.Max(1, camera.pixelHeight);
            Bounds bounds = renderer.bounds;

            return bounds.max.x >= cameraPosition.x - halfWidth && bounds.min.x <= cameraPosition.x + halfWidth
                && bounds.max.y >= cameraPosition.y - halfHeight && bounds.min.y <= cameraPosition.y + halfHeight;
        }
    }
}
