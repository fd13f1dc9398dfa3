/*
 * Shows one generator's expansion progress in a button. Initialize binds the screen and controller
 * and sets the icon. SetStepValues redraws the step number, progress bar, level text and claim
 * marker from the controller's reward index. A click hands the controller back to the screen so it
 * can show that generator's expansions. SetStepValues reads the bound controller, so Initialize
 * must run first.
 */
using TMPro;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    
    public class ExpandGeneratorButton : BetterBehaviour
    {
        [SerializeField] private Button _buildingButton;
        [SerializeField] private Image _buildingIconImage;
        [SerializeField] private TMP_Text _currentStepText;
        [SerializeField] private Slider _nextStepLevelSlider;
        [SerializeField] private Image _nextStepLevelFullImage;
        [SerializeField] private TMP_Text _nextStepLevelText;
        [SerializeField] private Image _notifyIcon;

        private ExpandGeneratorsScreen _screen;
        private ExpandGeneratorController _building;
        
        public void Initialize(ExpandGeneratorsScreen screen, ExpandGeneratorController building)
        {
            _screen = screen;
            _building = building;
            _buildingIconImage.sprite = building.Generator.Model.Icon;
        }

        public void SetStepValues()
        {
            // The step shown is the one at the reward index, so the bar tracks the next unclaimed
            // reward. Once that index passes the last expansion, the full image and the max text
            // are shown instead.
            if (_building.CurrentRewardIndex < _building.Expansions.Length)
            {
                var nextStep = _building.Expansions[_building.CurrentRewardIndex];
                _currentStepText.text = _building.CurrentRewardIndex.ToString();
                if (_building.Generator.Level >= nextStep.LevelRequired)
                {
                    _nextStepLevelSlider.gameObject.SetActive(false);
                    _nextStepLevelFullImage.gameObject.SetActive(true);
                }
                else
                {
                    // Progress is measured across the span from the previous step's required level
                    // to this one, not from zero. With previous 10, next 25 and level 16, the bar
                    // gets progress of 6 out of 15.
                    if (nextStep.Index == 0)
                    {
                        _nextStepLevelSlider.value = BigNumbersHelper.GetProgress(_building.Generator.Level, nextStep.LevelRequired);
                    }
                    else
                    {
                        
                        var previousStep = _building.Expansions[nextStep.Index - 1];
                        _nextStepLevelSlider.value = BigNumbersHelper.GetProgress(_building.Generator.Level - previousStep.LevelRequired, nextStep.LevelRequired - previousStep.LevelRequired);
                    }
                    _nextStepLevelFullImage.gameObject.SetActive(false);
                    _nextStepLevelSlider.gameObject.SetActive(true);
                }

                _notifyIcon.gameObject.SetActive(_building.CanClaimReward);
                _nextStepLevelText.text = string.Format(ScriptLocalization.Get("LevelProgress"), _building.Generator.Level, _building.Expansions[_building.CurrentRewardIndex].LevelRequired);
            }
            else
            {
                _nextStepLevelSlider.gameObject.SetActive(false);
                _nextStepLevelFullImage.gameObject.SetActive(true);
                _nextStepLevelText.text = ScriptLocalization.Get("Objectives.Max");
            }
        }
        
        public void ShowBuildingExpansions()
        {
            _screen.ShowBuildingExpansions(_building);
        }
    }

}
