/*
 * Runs a one-time story tutorial that appears when any generator reaches the auto-collect level.
 * Setup stores the owning module, and Init subscribes Generator_OnLevelChange to every generator's
 * OnLevelChange. Each level change rescans all generators; on the first one at or above the
 * controller's AutoCollectLevel, the handler unsubscribes from all of them and shows the story
 * with camera dragging locked. When the story's completion callback runs, EndTutorial hides the
 * view, unlocks the camera and calls the module's Complete. Setup must run before Init, because
 * every step reads the module stored in _context.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
    public class AutoCollectTutorialController : MonoBehaviour
    {
        /// <summary>
        /// Story pages passed together to one ShowStory call once a generator reaches the
        /// threshold.
        /// </summary>
        [SerializeField]
        [BoxGroup("Texts")]
        private StoryText.StoryTextInfo[]         _autoCollectStoryTexts;

        /// <summary>
        /// Owning module, set by Setup; the source of the generators and the tutorial view.
        /// </summary>
        private AutoCollectTutorialModule         _context;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // UNITY EVENT FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        private void OnDestroy()
        {
            // Each link is checked because OnDestroy can run before Setup or after the module's
            // references are gone; it unsubscribes whether or not the level handler has already
            // detached itself.
            if(_context                       != null &&
               _context.GeneratorsView        != null &&
               _context.GeneratorsModule      != null &&
               _context.GeneratorsModule.Controller != null)
            {
                for(int i = 0;i < _context.GeneratorsModule.Controller.Generators.Length;++i)
                {
                    // Null slots are skipped here, unlike in BeginTutorial.
                    if(_context.GeneratorsModule.Controller.Generators[i] != null)
                    {
                        _context.GeneratorsModule.Controller.Generators[i].OnLevelChange -= Generator_OnLevelChange;
                    }
                }
            }
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PRIVATE FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        private void BeginTutorial()
        {
            // Subscribes without checking current levels, so the story appears only on the next
            // level change, even if a generator already meets the threshold.
            for(int i = 0;i < _context.GeneratorsModule.Controller.Generators.Length;++i)
            {
                _context.GeneratorsModule.Controller.Generators[i].OnLevelChange += Generator_OnLevelChange;
            }
        }
        private void ShowTutorial()
        {
            // Camera dragging stays locked until EndTutorial unlocks it.
            _context.TutorialView.DraggableCamera.MovementLocked  = true;

            // This callback is the only path to EndTutorial and to the module's completion.
            _context.TutorialView.ShowStory(_autoCollectStoryTexts, () =>
            {
                EndTutorial();
            });
        }
        private void HideTutorial()
        {
            // The story is hidden first, then the whole tutorial view.
            _context.TutorialView.HideStory();

            _context.TutorialView.Hide();
        }
        private void EndTutorial()
        {
            HideTutorial();

            _context.TutorialView.DraggableCamera.MovementLocked = false;

            _context.Complete();
        }
        /// <summary>
        /// The change argument is not read; every call rescans all generators. Example: with
        /// AutoCollectLevel 10 and levels 3, 10, 1, the scan stops at the second generator and the
        /// story is shown.
        /// </summary>
        private void Generator_OnLevelChange(uint change)
        {
            bool complete = false;
            for(int i = 0;i < _context.GeneratorsModule.Controller.Generators.Length;++i)
            {
                if(_context.GeneratorsModule.Controller.Generators[i].Level >= _context.GeneratorsModule.Controller.AutoCollectLevel)
                {
                    complete = true;
                    break;
                }
            }

            if(complete)
            {
                // Detaching from every generator before ShowTutorial stops later level-ups from
                // showing the story again.
                for(int i = 0;i < _context.GeneratorsModule.Controller.Generators.Length;++i)
                {
                    _context.GeneratorsModule.Controller.Generators[i].OnLevelChange -= Generator_OnLevelChange;
                }

                ShowTutorial();
            }
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public void Setup(AutoCollectTutorialModule context)
        {
            // Must run before Init, since every other method reads the module through this field.
            _context = context;
        }
        public void Init()
        {
            BeginTutorial();
        }
    }
}
