/*
 * Sizes and positions a world-space canvas so it fills a given camera's view, minus padding given
 * in world units. Fit reads the RectTransform, Canvas and CanvasScaler on the same object,
 * rescales the rect by the inverse of referencePixelsPerUnit, and writes the new size and
 * position. FitAndDestroy runs Fit once and then removes this component, leaving the canvas in
 * place.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    [RequireComponent(typeof(CanvasScaler))]
    public class FitWorldCanvasToScreen : BetterBehaviour
    {
        [SerializeField] private bool _fitWidth = true;
        [SerializeField] private bool _fitHeight = true;

        [ShowIf("_fitWidth", true)]
        [SerializeField] private float _paddingLeft = default;
        [SerializeField, ShowIf("_fitWidth", true)] private float _paddingRight = default;

        [ShowIf("_fitHeight", true)]
        [SerializeField] private float _paddingTop = default;
        [SerializeField, ShowIf("_fitHeight", true)] private float _paddingBotton = default;

        public void Fit(Camera camera)
        {
            RectTransform rT = GetComponent<RectTransform>();
            Canvas canvas = GetComponent<Canvas>();
            CanvasScaler cS = GetComponent<CanvasScaler>();

            canvas.worldCamera = camera;
            Vector2 sizeDelta = rT.sizeDelta;
            Vector3 localPosition = rT.localPosition;

            // Calculate scale factor
            float referencePixelScaleFactor = (1920f / (float)canvas.worldCamera.pixelHeight);

            if (_fitHeight)
            {
                sizeDelta.y = (canvas.worldCamera.pixelHeight - ((_paddingTop + _paddingBotton) * cS.referencePixelsPerUnit)) * referencePixelScaleFactor;
                localPosition.y = (_paddingTop - _paddingBotton) * cS.referencePixelsPerUnit * referencePixelScaleFactor;
            }
            // An axis whose flag is off keeps the size and position the rect already had.
            if (_fitWidth)
            {
                sizeDelta.x = (canvas.worldCamera.pixelWidth - ((_paddingLeft + _paddingRight) * cS.referencePixelsPerUnit)) * referencePixelScaleFactor;
                localPosition.x = (_paddingRight - _paddingLeft) * cS.referencePixelsPerUnit * referencePixelScaleFactor;
            }

            // Change scale
            float scale = 1f / cS.referencePixelsPerUnit;
            rT.localScale = new Vector3(scale, scale, 1);

            // Set size and position
            rT.sizeDelta = sizeDelta;
            rT.localPosition = localPosition;
        }

        public void FitAndDestroy(Camera camera)
        {
            Fit(camera);
            // Only this component is destroyed, not the GameObject or canvas.
            Destroy(this);
        }
    }
}
