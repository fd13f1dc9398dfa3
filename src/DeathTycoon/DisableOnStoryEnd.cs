/*
 * Hides its own GameObject once the assigned StoryText finishes its last text and raises
 * OnStoryEnd.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DisableOnStoryEnd : BetterBehaviour
    {
        [SerializeField]
        private StoryText _storyText;

        private void Awake()
        {
            _storyText.OnStoryEnd += StoryText_OnStoryEnd;
        }

        private void StoryText_OnStoryEnd()
        {
            gameObject.SetActive(false);
        }
    }
}
