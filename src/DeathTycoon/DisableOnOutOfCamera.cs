/*
 * Disables this object's child renderers while the main camera's VerticalDraggableCamera is
 * dragged and they fall outside its view, and toggles its UI graphics with them. Start caches the
 * children, inactive ones included, and subscribes to the camera's move event. Each move toggles
 * renderers one by one, then all graphics together. OnDestroy unsubscribes.
 */
namespace com.RalleVel.DeathTycoon
{
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;

    /// <summary>
    /// This component disables all renderers when they are not in camera.
    /// </summary>
    public class DisableOnOutOfCamera : BetterBehaviour
    {
        private VerticalDraggableCamera _draggableCamera;

        private Renderer[] _renderers;

        private Graphic[] _graphics;

        private void OnDestroy()
        {
            // Needed if Start never ran, since the camera is then never cached.
            if (this._draggableCamera != null)
            {
                this._draggableCamera.OnCameraMove -= this.DraggableCamera_OnCameraMove;
            }
        }

        private void Start()
        {
            this._draggableCamera = Camera.main.GetComponent<VerticalDraggableCamera>();
            this._renderers       = this.GetComponentsInChildren<Renderer>(true);
            this._graphics        = this.GetComponentsInChildren<Graphic>(true);            

            this._draggableCamera.OnCameraMove += this.DraggableCamera_OnCameraMove;
        }

        private void DraggableCamera_OnCameraMove()
        {
            // Moves reported while not dragging change nothing, so the last toggled state stays.
            if (this._draggableCamera.IsMovingCamera)
            {
                bool thisVisibility = false;
                int length = this._renderers.Length;
                for(int i = 0; i < length; i++)
                {
                    bool isRendererVisible      = this._renderers[i].IsVisibleFrom(this._draggableCamera.Camera);
                    this._renderers[i].enabled  = isRendererVisible;
                    // If any renderer is visible, the graphics are enabled; with no renderers this
                    // stays false and every graphic is disabled.
                    thisVisibility             |= isRendererVisible;
                }

                length = this._graphics.Length;
                for (int i = 0; i < length; i++)
                {
                    this._graphics[i].enabled = thisVisibility;
                }
            }
        }
    }
}
