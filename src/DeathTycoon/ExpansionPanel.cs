/*
 * Renders one expansion step in a building's expansion list and animates its claim. Initialize
 * picks one of three states by comparing the building's CurrentRewardIndex with the step's Index:
 * completed when it is below, locked when it is above, and active when they are equal, with the
 * active panel set to height 612 and its strokes shown. ActivateReward animates a locked panel
 * into the active state. Claim takes the reward from the controller, plays icon and text tweens,
 * shrinks the panel to 300 and asks the expansions view to move on. While a height tween runs, the
 * panel is registered with UpdateManager so OnUpdate keeps marking the parent layout for rebuild.
 */
namespace com.RalleVel.DeathTycoon
{
    using DG.Tweening;
    using I2.Loc;
    using MEC;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class ExpansionPanel : BetterBehaviour, IUpdatable
    {
		[SerializeField] private Image _expansionTitleBackground_Complete;
		[SerializeField] private Image _expansionTitleBackground_Active;
		[SerializeField] private Image _expansionTitleBackground_Lock;
		[SerializeField] private TMP_Text _expansionTitleText;
		[SerializeField] private TMP_Text _completedText;
		[SerializeField] private TMP_Text _infoText;
        [SerializeField] private RectTransform _claimPanel;
        [SerializeField] private Button _claimButton;
        [SerializeField] private TMP_Text _claimButtonText;
        [SerializeField] private RectTransform _claimInfo;
		[SerializeField] private TMP_Text _claimInfoText;
		[SerializeField] private Slider _levelSlider;
        [SerializeField] private TMP_Text _buttonLevelText;
        [SerializeField] private Image _levelFullFill;
		[SerializeField] private TMP_Text _panelLevelText;
		[SerializeField] private Color _lockedTitleTextColor;
		[SerializeField] private RectTransform _upperStroke;
		[SerializeField] private RectTransform _bottomStroke;
		[SerializeField] private Image _stepIconImage;
        
		private UpdateNodeInfo _updateNode;
		private ExpandGeneratorController _building;
		private Expansion _buildingExpansion;
		/// <summary>
		/// This holds the height tween that is running. OnDisable and OnDestroy kill it and
		/// unregister from UpdateManager, so neither the tween nor the per-frame rebuild outlives
		/// the panel.
		/// </summary>
		private Tweener _claimTweener;

		public UpdateNodeInfo UpdateNode { get => _updateNode; set => _updateNode = value; }

		private void OnDestroy ()
		{
			if (_claimTweener != null)
			{
				_claimTweener.Kill();
				_claimTweener = null;
			}

			if (Singleton<UpdateManager>.HasInstance)
			{
				Singleton<UpdateManager>.Instance.Remove (this);
			}
		}

		/// <summary>
		/// Repeats the OnDestroy cleanup so that a panel hidden mid-animation stops its height
		/// tween and its per-frame layout rebuilds.
		/// </summary>
		private void OnDisable ()
		{
			if (_claimTweener != null)
			{
				_claimTweener.Kill();
				_claimTweener = null;
			}

			if (Singleton<UpdateManager>.HasInstance)
			{
				Singleton<UpdateManager>.Instance.Remove (this);
			}
		}

		private void SetRewardCompleted ()
		{
			_stepIconImage.sprite = _buildingExpansion.AchievedIcon;
			_claimPanel.gameObject.SetActive(false);
			_completedText.gameObject.SetActive(true);
			_infoText.gameObject.SetActive(false);
		}

		private void SetRewardLocked ()
		{
			_stepIconImage.sprite = _buildingExpansion.LockedIcon;
			_stepIconImage.color = Color.black;
			_expansionTitleText.color = _lockedTitleTextColor;
			_claimPanel.gameObject.SetActive(false);
			_completedText.gameObject.SetActive(false);
			// The info text names what is required first: step 0 asks to open the building, step 1
			// asks for the base, and step n above 1 asks for step n-1. For example, Index 3
			// formats RequireStep with 2.
			if (_buildingExpansion.Index == 0)
			{
				_infoText.text = ScriptLocalization.Get("BuildingExpansion.RequireOpen");
			}
			else
			{
				_infoText.text = _buildingExpansion.Index > 1 ? string.Format(ScriptLocalization.Get("BuildingExpansion.RequireStep"), _buildingExpansion.Index - 1) : ScriptLocalization.Get("BuildingExpansion.RequireBase");
			}
			_infoText.gameObject.SetActive(true);
		}

		/// <summary>
		/// In the active state, the claim button and level text show when CanClaimReward is true.
		/// Otherwise the level slider or the full fill shows, along with a claim hint that names
		/// the generator.
		/// </summary>
		private void SetRewardActive ()
		{
			_expansionTitleBackground_Active.gameObject.SetActive(true);
			_completedText.gameObject.SetActive(false);
			_infoText.text = string.Format(ScriptLocalization.Get("BuildingExpansion.RewardInfo"), _building.Generator.Model.Name, _buildingExpansion.GeneratorPowerMultiplicator);
			_infoText.gameObject.SetActive(true);
			if (_building.CanClaimReward)
			{
				_buttonLevelText.text = string.Format(ScriptLocalization.Get("LevelProgress"), _building.Generator.Level, _buildingExpansion.LevelRequired);
				_claimInfoText.text = string.Empty;
				_claimButtonText.text = string.Format(ScriptLocalization.Get("BuildingExpansion.ClaimButton"), _buildingExpansion.CurrencyReward);
				_claimButton.gameObject.SetActive(true);
				_claimInfo.gameObject.SetActive(false);
			}
			else
			{
				_panelLevelText.text = string.Format(ScriptLocalization.Get("LevelProgress"), _building.Generator.Level, _buildingExpansion.LevelRequired);
				// The slider progress is measured within the step, from the previous step's
				// required level, or from 0 for step 0, the same way as on the building button.
				if (_building.Generator.Level < _buildingExpansion.LevelRequired)
				{
					if (_buildingExpansion.Index == 0)
					{
						_levelSlider.value = GameFramework.BigNumbersHelper.GetProgress(_building.Generator.Level, _buildingExpansion.LevelRequired);
					}
					else
					{
						Expansion prevExpansion = _building.Expansions[_buildingExpansion.Index - 1];
						_levelSlider.value = GameFramework.BigNumbersHelper.GetProgress(_building.Generator.Level - prevExpansion.LevelRequired, _buildingExpansion.LevelRequired - prevExpansion.LevelRequired);
					}
					_levelFullFill.gameObject.SetActive(false);
				}
				else
				{
					_levelFullFill.gameObject.SetActive(true);
				}
				_claimButtonText.text = string.Empty;
				_claimInfoText.text = string.Format(ScriptLocalization.Get("BuildingExpansion.ClaimInfo"), _building.Generator.Model.Name);
				_claimButton.gameObject.SetActive(false);
				_claimInfo.gameObject.SetActive(true);
			}
			_claimPanel.gameObject.SetActive(true);
		}

		/// <summary>
		/// Must run before ActivateReward or Claim, which read the building and expansion stored
		/// here.
		/// </summary>
		public void Initialize (ExpandGeneratorController building, Expansion buildingExpansion)
		{
			_building = building;
			_buildingExpansion = buildingExpansion;
			_expansionTitleText.text = buildingExpansion.Index > 0 ? string.Format(ScriptLocalization.Get("BuildingExpansion.Step"), buildingExpansion.Index) : ScriptLocalization.Get("BuildingExpansion.Base");
			if (building.CurrentRewardIndex > buildingExpansion.Index)
			{
				SetRewardCompleted();
				_expansionTitleBackground_Complete.gameObject.SetActive(true);
			}
			else if (building.CurrentRewardIndex < buildingExpansion.Index)
			{
				SetRewardLocked();
				_expansionTitleBackground_Lock.gameObject.SetActive(true);
			}
			else
			{
				SetRewardActive();
				// The active panel is set straight to the layout that ActivateReward reaches
				// through tweens: locked icon, height 612, strokes at x 0 and the claim button
				// enabled.
				_stepIconImage.sprite = _buildingExpansion.LockedIcon;
				_expansionTitleBackground_Active.gameObject.SetActive(true);
				RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, 612);
				_bottomStroke.gameObject.SetActive(true);
				_upperStroke.gameObject.SetActive(true);
				_bottomStroke.anchoredPosition = new Vector2(0, _bottomStroke.anchoredPosition.y);
				_upperStroke.anchoredPosition = new Vector2(0, _upperStroke.anchoredPosition.y);
				_claimButton.Interactable = true;
			}
		}

		/// <summary>
		/// Moves a locked panel to the active state. It registers with UpdateManager so the parent
		/// layout rebuilds each frame while the height grows to 612, then slides the strokes to x
		/// 0, unregisters and enables the claim button.
		/// </summary>
		public void ActivateReward ()
		{
			SetRewardActive();
			_stepIconImage.DOColor(Color.white, 0.5f).SetEase(Ease.OutBack);
			_expansionTitleBackground_Active.gameObject.SetActive(true);
			_expansionTitleBackground_Active.DOFade (1, 0.2f);
			_expansionTitleBackground_Lock.DOFade (0, 0.2f).OnComplete (() => 
			{ 
				// The this != null checks skip the callback body once the Unity object is
				// destroyed, because a tween can complete after the panel is gone.
				if (this != null) 
				{ 
					_expansionTitleBackground_Lock.gameObject.SetActive (false); 
				} 
			});

			Singleton<UpdateManager>.Instance.Add (this);
			_claimTweener = RectTransform.DOSizeDelta (new Vector2 (RectTransform.sizeDelta.x, 612), 0.5f).OnComplete (() => 
			{ 
				if (this != null) 
				{ 
					_claimTweener = null;
					_bottomStroke.gameObject.SetActive (true);
					_upperStroke.gameObject.SetActive (true);
					_bottomStroke.DOAnchorPosX (0, 0.25f);
					_upperStroke.DOAnchorPosX (0, 0.25f);
					LayoutRebuilder.MarkLayoutForRebuild (transform.parent.GetComponent<RectTransform>());
					Singleton<UpdateManager>.Instance.Remove (this);

					_claimButton.Interactable = true;
				} 
			});

			_expansionTitleBackground_Active.gameObject.SetActive(true);
			_expansionTitleBackground_Active.DOFade (1, 0.2f);
			_expansionTitleBackground_Lock.DOFade (0, 0.2f).OnComplete (() => 
			{ 
				if (this != null && !_expansionTitleBackground_Lock.IsDestroyed ()) 
				{ 
					_expansionTitleBackground_Lock.gameObject.SetActive (false); 
				} 
			});

			_expansionTitleText.DOColor(Color.white, 0.2f);
        }
        
        public void Claim ()
        {
            double reward = _building.ClaimReward();
			// A reward of 0 or less leaves the panel unchanged. Otherwise the button is disabled
			// at once, so the claim sequence cannot be started again while it plays.
			if (reward > 0)
			{
				_claimButton.Interactable = false;
				Singleton<GameAudioController>.Instance.PlayClaimButtonSound();
				// The currency burst starts at the pointer's screen position, converted to world
				// space through the main camera.
				EconomyViewHelper.HardCurrencyExplossion(reward, Camera.main.ScreenToWorldPoint(Singleton<PointerInputController>.Instance .TouchPosition));
				// The icon squashes, stretches, hops up to 60 and back (two yoyo loops), switches
				// to the achieved icon, squashes again and settles at scale 1.
				_stepIconImage.rectTransform.DOScale(new Vector3(1.1f, 0.9f, 1), 0.015f).OnComplete(() => 
				{
					if (this != null)
					{
						_stepIconImage.rectTransform.DOScale(new Vector3(0.95f, 1.05f, 1), 0.015f);
						_stepIconImage.rectTransform.DOAnchorPosY(60, 0.15f).SetEase(Ease.OutFlash).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
						{
							_stepIconImage.sprite = _buildingExpansion.AchievedIcon;
							_stepIconImage.rectTransform.DOScale(new Vector3(1.1f, 0.9f, 1), 0.025f).OnComplete(() => 
							{
								if (this != null)
								{
									_stepIconImage.rectTransform.DOScale(Vector3.one, 0.025f);
								}
							});
						});
					}
				});

				// After 0.5 seconds, with this GameObject passed to MEC, the info text fades into
				// the completed label, the strokes slide out to x -930 and 930 and hide, and the
				// panel shrinks to 300 while registered for per-frame layout rebuilds.
				Timing.CallDelayed (0.5f, () => 
				{
					_infoText.DOFade (0, 0.2f).OnComplete(() => 
						{
							if (this != null)
							{
								_infoText.gameObject.SetActive (false); 
								_completedText.gameObject.SetActive(true);
								_completedText.rectTransform.DOScale (1, 0.3f).SetEase(Ease.OutBack);
							}
						});
                    
					_bottomStroke.DOAnchorPosX (-930, 0.25f).OnComplete (() => 
						{
							if (this != null) { _bottomStroke.gameObject.SetActive (false); }
						});
					_upperStroke.DOAnchorPosX (930, 0.25f).OnComplete (() => 
						{
							if (this != null) 
							{ 
								_upperStroke.gameObject.SetActive (false); 
							} 
						});
					Singleton<UpdateManager>.Instance.Add (this);

					// When the shrink ends, the title background swaps from active to complete,
					// the claim panel hides and ExpansionsView.NextExpansionReward runs. The
					// layout is marked once more before the panel unregisters.
					_claimTweener = RectTransform.DOSizeDelta (new Vector2 (RectTransform.sizeDelta.x, 300), 0.5f).OnComplete (() => 
						{
							if (this != null)
							{ 
								_claimTweener = null;
								_expansionTitleBackground_Complete.gameObject.SetActive (true);
								_expansionTitleBackground_Complete.DOFade (1, 0.2f);
								_expansionTitleBackground_Active.DOFade (0, 0.2f).OnComplete (() => 
									{ 
										if (this != null)
										{
											_expansionTitleBackground_Active.gameObject.SetActive (false); 
										}
									});
								_claimPanel.gameObject.SetActive(false);
								Singleton<ExpansionsView>.Instance.NextExpansionReward();

								LayoutRebuilder.MarkLayoutForRebuild(Transform.parent.GetComponent<RectTransform> ());
								Singleton<UpdateManager>.Instance.Remove (this);
							}
						});
					// Refreshes the building's button as soon as the delayed step runs, before the
					// shrink finishes.
					Singleton<ExpansionsView>.Instance.SetButtonExpansionValues(_building.Generator.Index);
				}, gameObject);
			}
        }

		/// <summary>
		/// UpdateManager calls this each frame only between the Add and Remove around a height
		/// tween, so the parent layout follows the changing panel size.
		/// </summary>
		public void OnUpdate ()
		{
			LayoutRebuilder.MarkLayoutForRebuild(Transform.parent.GetComponent<RectTransform> ());
		}
    }
}
