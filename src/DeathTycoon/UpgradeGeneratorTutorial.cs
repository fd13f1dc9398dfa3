/*
 * Teaches the first upgrade of generator 0 on a first game. Initialize listens to that generator's
 * level changes: reaching level 1 starts the tutorial, and any level above 1 finishes it with a
 * story. The hand on the upgrade button appears only once both the economy controller and the
 * displayed currency cover the upgrade cost; until then it waits on currency changes. The
 * component destroys itself at the end or when the tutorial does not apply.
 */
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Reset;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class UpgradeGeneratorTutorial : Singleton<UpgradeGeneratorTutorial>
    {
        [SerializeField, BoxGroup("UI")]
        private Canvas[] _showCanvas;
        [SerializeField, BoxGroup("UI")]
        private Transform[] _hideComponents;

        [SerializeField, BoxGroup("Texts")]
        private string _upgradeGeneratorActionTextKey;
        [SerializeField, BoxGroup("Texts")]
        private StoryText.StoryTextInfo[] _upgradeGeneratorStoryTexts;

        private GeneratorPanel _generator0Panel;
        private RectTransform _hand;

        private void BeginTutorial()
        {
            Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = true;

            _generator0Panel = Singleton<GeneratorsView>.Instance.GeneratorsPanels[0];
            Singleton<TutorialView>.Instance.ShowGeneratorPanel(_generator0Panel);
            Singleton<TutorialView>.Instance.ShowCanvas(_showCanvas);

            // Both amounts must cover the cost; for example, with a cost of 100, 120 in the
            // controller and 80 still displayed, it waits until the display also reaches 100.
            if (Singleton<GeneratorsController>.Instance.Generators[0].UpgradeCost > Singleton<EconomyController>.Instance.SoftCurrency 
                || Singleton<GeneratorsController>.Instance.Generators[0].UpgradeCost > Singleton<EconomyView>.Instance.SoftCurrency)
            {
                // The handler unsubscribes itself once both checks pass, so the hand is shown only
                // once.
                Singleton<EconomyView>.Instance.OnSoftCurrencyChange += SoftCurrencyView_OnSoftCurrencyChange;
            }
            else
            {
                ShowTutorial();
            }
        }

        private void ShowTutorial()
        {
            Singleton<TutorialView>.Instance.ShowAction(_upgradeGeneratorActionTextKey, true);
            // The hand uses the same offset, angle and scale as in the purchase tutorial, here on
            // the upgrade button.
            _hand = Singleton<TutorialView>.Instance.ShowHand(_generator0Panel.UpgradeButton.Transform as RectTransform, new Vector3(-.4f, .12f, 0), 330, new Vector3(2.2f, 2.2f, 0));
        }

        private void EndTutorial()
        {
            Singleton<TutorialView>.Instance.HideStory();
            Singleton<TutorialView>.Instance.Hide();
            // Releases the camera lock and tutorial flag taken in BeginTutorial.
            Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = false;
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;
            Clean();
        }

        private void Clean() => Destroy(this);

        private void Generator0_OnLevelChange(uint change)
        {
            // Level 1 means the generator was just bought, so the tutorial begins; a change that
            // leaves it at 0 does nothing.
            if (Singleton<GeneratorsController>.Instance.Generators[0].Level == 1)
            {
                BeginTutorial();
            }
            else if (Singleton<GeneratorsController>.Instance.Generators[0].Level > 1)
            {
                // Any level above 1 counts as the upgrade being done; unsubscribing first stops
                // further level changes from re-entering.
                Singleton<GeneratorsController>.Instance.Generators[0].OnLevelChange -= Generator0_OnLevelChange;
                GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Press_upgrade);
                Singleton<TutorialView>.Instance.HideAction();
                // The hand exists only if ShowTutorial ran.
                if (_hand != null)
                {
                    Destroy(_hand.gameObject);
                }
                Singleton<TutorialView>.Instance.HideGeneratorPanel(_generator0Panel);
                Singleton<TutorialView>.Instance.HideCanvas(_showCanvas);
                GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Show_popUp_6);
                Singleton<TutorialView>.Instance.ShowStory(_upgradeGeneratorStoryTexts, () =>
                {
                    GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Press_popUp_6_1);
                    EndTutorial();
                }, true);
            }
        }

        private void SoftCurrencyView_OnSoftCurrencyChange()
        {
            if (Singleton<GeneratorsController>.Instance.Generators[0].UpgradeCost <= Singleton<EconomyView>.Instance.SoftCurrency 
                && Singleton<GeneratorsController>.Instance.Generators[0].UpgradeCost <= Singleton<EconomyController>.Instance.SoftCurrency)
            {
                Singleton<EconomyView>.Instance.OnSoftCurrencyChange -= SoftCurrencyView_OnSoftCurrencyChange;
                ShowTutorial();
            }
        }

        public void Initialize()
        {
            if (Singleton<ResetController>.Instance.ResetCount == 0)
            {
                // First game at level 1: the purchase already happened, so the tutorial begins now
                // and keeps listening for the upgrade.
                if (Singleton<GeneratorsController>.Instance.Generators[0].Level == 1)
                {
                    Singleton<GeneratorsController>.Instance.Generators[0].OnLevelChange += Generator0_OnLevelChange;
                    BeginTutorial();
                    return;
                }
                else if (Singleton<GeneratorsController>.Instance.Generators[0].Level < 1)
                {
                    Singleton<GeneratorsController>.Instance.Generators[0].OnLevelChange += Generator0_OnLevelChange;
                    return;
                }
            }
            // Reached for any nonzero reset count or a level above 1.
            Clean();
        }
    }
}
