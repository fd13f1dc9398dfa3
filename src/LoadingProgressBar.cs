/*
 * Fills a slider from SceneLoader.Progress on every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel
{
    [RequireComponent(typeof(Slider))]
    public class LoadingProgressBar : BetterBehaviour
    {
        private Slider _slider = null;

        // Start is called before the first frame update
        void Start()
        {
            _slider = GetComponent<Slider>();
            // Progress is mapped onto 0 to 0.9, so 0.9 shows a full bar.
            _slider.maxValue = 0.9f;
        }

        void FixedUpdate()
        {
            _slider.value = SceneLoader.Progress;
        }
    }
}
