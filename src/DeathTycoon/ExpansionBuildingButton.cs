/*
 * Shows one building's expansion progress on a button: its generator icon, the current reward
 * step, either a level slider or a full marker, a claim notice and a level text, and pressing it
 * opens that building in the expansions view. Initialize must run before SetStepValues, which
 * reads the controller stored there.
 */
namespace com.RalleVel.DeathTycoon
{
	using I2.Loc;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class ExpansionBuildingButton : BetterBehaviour
	{
		[SerializeField] private Button _buildingButton;
		[SerializeField] private Image _buildingIconImage;
		[SerializeField] private TMP_Text _currentStepText;
		[SerializeField] private Slider _nextStepLevelSlider;
		[SerializeField] private Image _nextStepLevelFullImage;
		[SerializeField] private TMP_Text _nextStepLevelText;
		[SerializeField] private Image _notifyIcon;

		private ExpandGeneratorController _building;

		public void Initialize(ExpandGeneratorController building)
		{
			_building = building;
			_buildingIconImage.sprite = building.Generator.Model.Icon;
		}

		public void SetStepValues()
		{
			// Once CurrentRewardIndex passes the last expansion, the button shows the max label
			// and the full marker instead of progress.
			if (_building.CurrentRewardIndex < _building.Expansions.Length)
			{
				Expansion expansion = _building.Expansions[_building.CurrentRewardIndex];
				_currentStepText.text = _building.CurrentRewardIndex.ToString();
				if (_building.Generator.Level >= expansion.LevelRequired)
				{
					_nextStepLevelSlider.gameObject.SetActive(false);
					_nextStepLevelFullImage.gameObject.SetActive(true);
				}
				else
				{
					// The slider measures progress within the current step, counting from level 0
					// for step 0 and otherwise from the previous step's required level. For
					// example, with a previous requirement of 10, a requirement of 25 and level
					// 16, the call is GetProgress(6, 15).
					if (expansion.Index == 0)
					{
						_nextStepLevelSlider.value = GameFramework.BigNumbersHelper.GetProgress(_building.Generator.Level, expansion.LevelRequired);
					}
					else
					{
						Expansion prevExpansion = _building.Expansions[expansion.Index - 1];
						_nextStepLevelSlider.value = GameFramework.BigNumbersHelper.GetProgress(_building.Generator.Level - prevExpansion.LevelRequired, expansion.LevelRequired - prevExpansion.LevelRequired);
					}

					_nextStepLevelFullImage.gameObject.SetActive(false);
					_nextStepLevelSlider.gameObject.SetActive(true);
				}

				// The notice follows CanClaimReward on its own, separate from the level check
				// above.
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
			Singleton<ExpansionsView>.Instance.ShowBuildingExpansions(_building);
		}
	}
}
