/*
 * Shifts depth-placed transforms vertically for a parallax effect and registers each one, with its
 * depth factor, with the draggable camera.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ParallaxManager : Singleton<ParallaxManager>
    {
        [SerializeField] private VerticalDraggableCamera _draggableCamera;

        [SerializeField] private float _maxZPosition = 100f;
        [SerializeField] private float _maxZSpeedMultiplier = 0.01f;

        public void Add(Transform element, float yReferencePosition)
        {
            // Elements at z 0 are neither moved nor registered. Example with the defaults: z 50
            // gives zDelta 50/100*0.01 = 0.005, and an element 10 units above the reference ends
            // up 9.95 above it.
            if (element.position.z != 0)
            {
                float zDelta = element.position.z / _maxZPosition * _maxZSpeedMultiplier;
                float yDelta = element.position.y - yReferencePosition;
                float parrallaxDelta = yDelta * (1f - zDelta);
                element.position = new Vector3(element.position.x, yReferencePosition + parrallaxDelta, element.position.z);

                _draggableCamera.AddToParallax(element, zDelta);
            }
        }
        public void AddChildren(Transform element, float yReferencePosition)
        {
            for (int i = 0; i < element.childCount; i++)
            {
                Transform child = element.GetChild(i);
                
                // Each child's reference position is offset by that child's own local y.
                Add(child, yReferencePosition + child.localPosition.y);
            }
        }
    }
}
