/*
 * Destroys its own GameObject once at Start when the screen's width-to-height ratio falls outside
 * optional minimum and maximum bounds, each enabled by its own flag.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class AspectRatioDestroyer : BetterBehaviour
    {
        [SerializeField] private bool _useMinAspectRatio = false;
        [SerializeField, ShowIf("_useMinAspectRatio", true)] private float _minAspectRatio = 0;
        [SerializeField] private bool _useMaxAspectRatio = false;
        [SerializeField, ShowIf("_useMaxAspectRatio", true)] private float _maxAspectRatio = 0;

        private void Start()
        {
            // For example, 1920x1080 gives 1.78; with a minimum of 1.5 enabled the object stays.
            float aspectRatio = (float)Screen.width / (float)Screen.height;

            if (_useMinAspectRatio)
            {
                if (aspectRatio < _minAspectRatio)
                {
                    Destroy(gameObject);
                }
            }

            if (_useMaxAspectRatio)
            {
                if (aspectRatio > _maxAspectRatio)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
