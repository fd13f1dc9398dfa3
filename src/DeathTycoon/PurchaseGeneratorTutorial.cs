/*
 * Walks a first-time player through buying the first generator. Initialize waits for the
 * reset-success view to hide. A story then asks the player to collect a soft currency gift equal
 * to generator 0's upgrade cost, and a second story points a hand at that generator's purchase
 * button. The first level change of that generator ends the tutorial. Each stage starts from the
 * callback of the one before, and the component destroys itself when done or when the tutorial
 * does not apply.
 */
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Reset;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PurchaseGeneratorTutorial : Singleton<PurchaseGeneratorTutorial>
    {
        [SerializeField, BoxGroup("UI")]
        private Canvas[] _showCanvas;
        [SerializeField, BoxGroup("UI")]
        private Transform[] _hideComponents;

        [SerializeField, BoxGroup("Texts")]
        private StoryText.StoryTextInfo[] _getSoftCurrencyStoryTexts;
        [SerializeField, BoxGroup("Texts")]
        private string _getSoftCurrencyActionTextKey;

        [SerializeField, BoxGroup("Texts")]
        private StoryText.StoryTextInfo[] _purchaseGeneratorStoryTexts;
        [SerializeField, BoxGroup("Texts")]
        private string _purchaseGeneratorActionTextKey;

        private GeneratorPanel _generator0Panel;
        private RectTransform _hand;

        private void ShowTutorial()
        {
            // Locks camera dragging and marks a tutorial as running. EndTutorial clears the flag
            // but leaves the lock in place; UpgradeGeneratorTutorial releases it in its own
            // EndTutorial.
            Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = true;
            GetSoftCurrencyStep();
        }

        private void GetSoftCurrencyStep()
        {
            // Each step is recorded in the first-time flow in the order the player reaches it.
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Show_popUp_4);
            Singleton<TutorialView>.Instance.ShowStory(_getSoftCurrencyStoryTexts, () =>
            {
                GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Press_popUp_4_1);
                Singleton<TutorialView>.Instance.HideStory();
                Singleton<TutorialView>.Instance.ShowAction(_getSoftCurrencyActionTextKey, true);
                Singleton<TutorialView>.Instance.ShowCanvas(_showCanvas);
                // The gift equals generator 0's UpgradeCost; pressing it hides the action text and
                // starts the purchase step.
                Singleton<TutorialView>.Instance.ShowSoftCurrencyGift(Singleton<GeneratorsController>.Instance.Generators[0].UpgradeCost, () =>
                {
                    GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Press_money);
                    Singleton<TutorialView>.Instance.HideAction();
                    PurchaseGeneratorStep();
                }, true);
                // Runs right after the gift is set up, before the player presses it.
                GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Show_money);
            }, true);
        }

        private void PurchaseGeneratorStep()
        {
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Show_popUp_5);
            Singleton<TutorialView>.Instance.ShowStory(_purchaseGeneratorStoryTexts, () =>
            {
                GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Press_popUp_5_1);
                Singleton<TutorialView>.Instance.HideStory();
                Singleton<TutorialView>.Instance.ShowAction(_purchaseGeneratorActionTextKey, true);
                _generator0Panel = Singleton<GeneratorsView>.Instance.GeneratorsPanels[0];
                Singleton<TutorialView>.Instance.ShowGeneratorPanel(_generator0Panel);
                // Offset, angle and scale place the pointing hand on the purchase button; the hand
                // is kept so EndTutorial can destroy it.
                _hand = Singleton<TutorialView>.Instance.ShowHand(_generator0Panel.PurchaseButton.Transform as RectTransform, new Vector3(-.4f, .12f, 0), 330, new Vector3(2.2f, 2.2f, 0));
                // Subscribed only after the story closes, so only a purchase made after the hand
                // appears ends the tutorial.
                _generator0Panel.Generator.OnLevelChange += Generator0_OnLevelChange;
            }, true);
        }

        private void Generator0_OnLevelChange(uint change)
        {
            // Unsubscribes first so later level changes do not re-enter the finished tutorial.
            _generator0Panel.Generator.OnLevelChange -= Generator0_OnLevelChange;
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Press_bakery);
            Singleton<TutorialView>.Instance.HideAction();
            Singleton<TutorialView>.Instance.ShowBuilding(_generator0Panel);
            EndTutorial();
        }

        private void EndTutorial()
        {
            if (_hand != null)
            {
                Destroy(_hand.gameObject);
                _hand = null;
            }
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;
            Clean();
        }

        /// <summary>
        /// Destroys only this component, not its game object.
        /// </summary>
        private void Clean() => Destroy(this);

        private void ResetSuccesfulView_OnHide()
        {
            Singleton<ResetSuccessfulView>.Instance.OnHide -= ResetSuccesfulView_OnHide;
            ShowTutorial();
        }

        public void Initialize()
        {
            // Runs only on a first game, with a reset count of 0 and generator 0 not yet bought;
            // otherwise the component removes itself at once.
            if (Singleton<ResetController>.Instance.ResetCount == 0 && Singleton<GeneratorsController>.Instance.Generators[0].Level == 0)
            {
                // The tutorial waits for the reset-success view, which GameLoader.StartScene shows
                // when no generator is owned.
                Singleton<ResetSuccessfulView>.Instance.OnHide += ResetSuccesfulView_OnHide;
            }
            else
            {
                Clean();
            }
        }
    }
}
