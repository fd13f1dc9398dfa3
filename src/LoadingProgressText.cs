/*
 * Shows SceneLoader.Progress as a whole-number percentage on every physics step.
 */
using TMPro;
using UnityEngine;

namespace com.RalleVel
{
    [RequireComponent(typeof(TMP_Text))]
    public class LoadingProgressText : BetterBehaviour
    {
        private TMP_Text _text = null;

        // Start is called before the first frame update
        void Start()
        {
            _text = GetComponent<TMP_Text>();
        }

        void FixedUpdate()
        {
            // Progress 0.9 gives 99.9, truncated to 99%.
            _text.text = ((int)(SceneLoader.Progress * 111f)) + "%";
        }
    }
}
