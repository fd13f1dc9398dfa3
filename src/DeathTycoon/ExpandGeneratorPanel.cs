/*
 * Drives one row of a generator's expansion list. Initialize compares the building's
 * CurrentRewardIndex with this row's expansion Index and gives the row a completed, active or
 * locked look. ActivateReward tweens a locked row into the active look. Claim collects the reward,
 * shrinks the row to its completed look and asks the screen to activate the next row. While the
 * row's height tweens, the row is registered with the UpdateManager so OnUpdate can keep the
 * screen's container layout in step with it; it unregisters when the resize step ends.
 */
namespace com.RalleVel.DeathTycoon
{
    using System;

    using DG.Tweening;

    using Sirenix.OdinInspector;

    using TMPro;

    using UnityEngine;
    using UnityEngine.UI;

    using I2.Loc;

    using GameFramework;

    using MEC;

    /// <summary>
    /// Implements IUpdatable so UpdateManager can call OnUpdate, but only while a resize tween is
    /// running; the panel adds and removes itself around each resize.
    /// </summary>
    public class ExpandGeneratorPanel : BetterBehaviour, IUpdatable
    {
        [SerializeField]
        private Image _expansionTitleBackground_Complete;
        [SerializeField]
        private Image _expansionTitleBackground_Active;
        [SerializeField]
        private Image _expansionTitleBackground_Lock;
        [SerializeField]
        private TMP_Text _expansionTitleText;
        [SerializeField]
        private TMP_Text _completedText;
        [SerializeField]
        private TMP_Text _infoText;
        [SerializeField]
        private RectTransform _claimPanel;
        [SerializeField]
        private Button _claimButton;
        [SerializeField]
        private TMP_Text _claimButtonText;
        [SerializeField]
        private RectTransform _claimInfo;
        [SerializeField]
        private TMP_Text _claimInfoText;
        [SerializeField]
        private Slider _levelSlider;
        [SerializeField]
        private TMP_Text _buttonLevelText;
        [SerializeField]
        private Image _levelFullFill;
        [SerializeField]
        private TMP_Text _panelLevelText;
        /// <summary>
        /// Applied to the title only in the locked look; ActivateReward later tweens the title to
        /// white.
        /// </summary>
        [SerializeField]
        private Color _lockedTitleTextColor;
        [SerializeField]
        private RectTransform _upperStroke;
        [SerializeField]
        private RectTransform _bottomStroke;
        /// <summary>
        /// Shows LockedIcon while locked or active and AchievedIcon once completed; the locked look
        /// also tints it black, which ActivateReward tweens back to white.
        /// </summary>
        [SerializeField]
        private Image _stepIconImage;

        private UpdateNodeInfo _updateNode;

        private ExpandGeneratorsScreen _screen;

        private ExpandGeneratorController _building;
        private Expansion _buildingExpansion;

        /// <summary>
        /// Holds the resize sequence from ActivateReward or Claim, whichever ran last, so OnDisable
        /// and OnDestroy can kill it; it is cleared when killed or when the ActivateReward sequence
        /// completes.
        /// </summary>
        private Sequence _claimTweener;

        public UpdateNodeInfo UpdateNode
        {
            get { return this._updateNode; }
            set { this._updateNode = value; }
        }

        /// <summary>
        /// Checks HasInstance first so that removing itself never needs an UpdateManager that no
        /// longer exists, then kills any running resize sequence so its callbacks cannot run
        /// against this destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
            if (this._claimTweener != null)
            {
                this._claimTweener.Kill();
                this._claimTweener = null;
            }
        }

        /// <summary>
        /// Kills the resize sequence when the panel is disabled, so a hidden panel does not keep
        /// animating its height and strokes.
        /// </summary>
        private void OnDisable()
        {
            if (this._claimTweener != null)
            {
                this._claimTweener.Kill();
                this._claimTweener = null;
            }
        }

        /// <summary>
        /// The completed look: achieved icon and the completed text only, with the claim panel and
        /// info text hidden.
        /// </summary>
        private void SetRewardCompleted()
        {
            this._stepIconImage.sprite = this._buildingExpansion.AchievedIcon;
            this._claimPanel.gameObject.SetActive(false);
            this._completedText.gameObject.SetActive(true);
            this._infoText.gameObject.SetActive(false);
        }

        /// <summary>
        /// The locked look: black-tinted locked icon, dimmed title, no claim panel or completed
        /// text, and an info line that names the step that must come first.
        /// </summary>
        private void SetRewardLocked()
        {
            this._stepIconImage.sprite = this._buildingExpansion.LockedIcon;
            this._stepIconImage.color = Color.black;
            this._expansionTitleText.color = this._lockedTitleTextColor;
            this._claimPanel.gameObject.SetActive(false);
            this._completedText.gameObject.SetActive(false);
            // Index 0 gets the RequireOpen text. Index 1 gets RequireBase. From Index 2 on,
            // RequireStep is formatted with Index - 1, so Index 3 shows step 2.
            if (this._buildingExpansion.Index == 0)
            {
                this._infoText.text = ScriptLocalization.Get("BuildingExpansion.RequireOpen");
            }
            else
            {
                this._infoText.text = this._buildingExpansion.Index > 1
                    ? string.Format(ScriptLocalization.Get("BuildingExpansion.RequireStep"), this._buildingExpansion.Index - 1)
                    : ScriptLocalization.Get("BuildingExpansion.RequireBase");
            }
            this._infoText.gameObject.SetActive(true);
        }

        /// <summary>
        /// The active look. The info line is formatted from the generator name and
        /// GeneratorPowerMultiplicator, and the claim panel is shown in one of two forms, picked by
        /// the building's CanClaimReward.
        /// </summary>
        private void SetRewardActive()
        {
            this._expansionTitleBackground_Active.gameObject.SetActive(true);
            this._completedText.gameObject.SetActive(false);
            this._infoText.text = string.Format(
                ScriptLocalization.Get("BuildingExpansion.RewardInfo"),
                this._building.Generator.Model.Name,
                this._buildingExpansion.GeneratorPowerMultiplicator);
            this._infoText.gameObject.SetActive(true);

            // When claimable, the level progress goes on the claim button, the button text carries
            // CurrencyReward, and the claim info area is hidden; both text fields are reset so
            // stale text from the other form never shows.
            if (this._building.CanClaimReward)
            {

                this._buttonLevelText.text = string.Format(
                    ScriptLocalization.Get("LevelProgress"),
                    this._building.Generator.Level, this._buildingExpansion.LevelRequired);

                this._claimInfoText.text = string.Empty;
                this._claimButtonText.text =
                    string.Format(ScriptLocalization.Get("BuildingExpansion.ClaimButton"), this._buildingExpansion.CurrencyReward);

                this._claimButton.gameObject.SetActive(true);
                this._claimInfo.gameObject.SetActive(false);
            }
            else
            {
                this._panelLevelText.text = string.Format(
                    ScriptLocalization.Get("LevelProgress"),
                    this._building.Generator.Level, this._buildingExpansion.LevelRequired);

                // Below the required level the slider shows progress. At or above it, the slider
                // is covered by the full-fill image instead.
                if (this._building.Generator.Level < this._buildingExpansion.LevelRequired)
                {
                    if (this._buildingExpansion.Index == 0)
                    {
                        this._levelSlider.value = BigNumbersHelper.GetProgress(
                            this._building.Generator.Level, this._buildingExpansion.LevelRequired);
                    }
                    else
                    {
                        // The progress is measured within this step's band, not from level zero.
                        // For example, if the previous step requires 25, this one requires 50 and
                        // the generator is level 30, GetProgress receives 5 and 25.
                        var previousExpansion = this._building.Expansions[this._buildingExpansion.Index - 1];
                        this._levelSlider.value = BigNumbersHelper.GetProgress(
                            this._building.Generator.Level - previousExpansion.LevelRequired,
                            this._buildingExpansion.LevelRequired - previousExpansion.LevelRequired);
                    }

                    this._levelFullFill.gameObject.SetActive(false);
                }
                else
                {
                    this._levelFullFill.gameObject.SetActive(true);
                }

                // When not claimable, the button text is cleared and the claim info, naming the
                // generator, is shown in place of the button.
                this._claimButtonText.text = string.Empty;
                this._claimInfoText.text = string.Format(
                    ScriptLocalization.Get("BuildingExpansion.ClaimInfo"),
                    this._building.Generator.Model.Name);

                this._claimButton.gameObject.SetActive(false);
                this._claimInfo.gameObject.SetActive(true);
            }

            this._claimPanel.gameObject.SetActive(true);
        } 

        /// <summary>
        /// Must be called once right after instantiation, before ActivateReward or Claim, since
        /// every other method reads the stored screen, building and expansion.
        /// </summary>
        public void Initialize(
            ExpandGeneratorsScreen screen,
            ExpandGeneratorController building,
            Expansion buildingExpansion)
        {
            this._screen = screen;
            this._building = building;
            this._buildingExpansion = buildingExpansion;

            // Index 0 is titled with the Base text; any higher Index uses the Step text formatted
            // with that Index, so Index 2 shows step 2.
            this._expansionTitleText.text = buildingExpansion.Index > 0 ?
                string.Format(ScriptLocalization.Get("BuildingExpansion.Step"), buildingExpansion.Index)
                : ScriptLocalization.Get("BuildingExpansion.Base");
            
            // With CurrentRewardIndex 2, rows 0 and 1 take the completed look, row 2 the active
            // look and rows 3 and up the locked look.
            if (building.CurrentRewardIndex > buildingExpansion.Index)
            {
                this.SetRewardCompleted();

                this._expansionTitleBackground_Complete.gameObject.SetActive(true);
            }
            else if (building.CurrentRewardIndex < buildingExpansion.Index)
            {
                this.SetRewardLocked();

                this._expansionTitleBackground_Lock.gameObject.SetActive(true);
            }
            else
            {
                this.SetRewardActive();

                // The active row keeps the locked icon; it changes to AchievedIcon only during the
                // Claim animation.
                this._stepIconImage.sprite = this._buildingExpansion.LockedIcon;
                this._expansionTitleBackground_Active.gameObject.SetActive(true);
                // Sets at once the 612 height, stroke positions and enabled button that
                // ActivateReward reaches by tweening, so a row that opens active matches one that
                // became active later.
                this.RectTransform.sizeDelta = new Vector2(this.RectTransform.sizeDelta.x, 612f);
                
                this._bottomStroke.gameObject.SetActive(true);
                this._upperStroke.gameObject.SetActive(true);
                this._bottomStroke.anchoredPosition = new Vector2(0, this._bottomStroke.anchoredPosition.y);
                this._upperStroke.anchoredPosition = new Vector2(0, this._upperStroke.anchoredPosition.y);

                this._claimButton.Enabled = true;
            }
        }

        /// <summary>
        /// Expects the row to be in the locked look, since the tween starts from its black icon,
        /// locked title colour and visible lock background, and ends in the same state that
        /// Initialize gives an active row.
        /// </summary>
        public void ActivateReward()
        {
            this.SetRewardActive();

            // Registers before the height tween starts, so OnUpdate rebuilds the container layout
            // every frame while this row grows; the callback below unregisters it.
            Singleton<UpdateManager>.Instance.Add(this);
            this._claimTweener = DOTween.Sequence()
                .Append(this._stepIconImage.DOColor(Color.white, 0.5f).SetEase(Ease.OutBack))
                .Join(this._expansionTitleText.DOColor(Color.white, 0.2f))
                .Join(this._expansionTitleBackground_Active.DOFade(1f, 0.2f))
                .Join(this._expansionTitleBackground_Lock.DOFade(0f, 0.2f))
                .Join(this.RectTransform.DOSizeDelta(new Vector2(this.RectTransform.sizeDelta.x, 612f), 0.3f))
                .AppendCallback(
                    () =>
                        {
                            // Runs once the colour fades and resize are done: it stops the
                            // per-frame rebuild, requests one final rebuild, hides the lock
                            // background, enables claiming and shows the strokes.
                            Singleton<UpdateManager>.Instance.Remove(this);
                            LayoutRebuilder.MarkLayoutForRebuild(this._screen.ExpansionsPanelsContainer);

                            if (this != null)
                            {
                                this._expansionTitleBackground_Lock.gameObject.SetActive(false);

                                this._claimButton.Enabled = true;

                                this._bottomStroke.gameObject.SetActive(true);
                                this._upperStroke.gameObject.SetActive(true);
                            }
                            else
                            {
                                this._claimTweener.Kill();
                                this._claimTweener = null;
                            }
                        })
                .Append(this._bottomStroke.DOAnchorPosX(0f, 0.25f))
                .Join(this._upperStroke.DOAnchorPosX(0f, 0.25f))
                .OnComplete(
                    () =>
                        {
                            if (this != null)
                            {
                                this._claimTweener = null;
                            }
                        });
        }

        /// <summary>
        /// Does nothing visible unless ClaimReward on the building returns a positive amount.
        /// </summary>
        public void Claim()
        {
            var reward = this._building.ClaimReward();
            if (reward > 0)
            {
                // Disabled at once so the button cannot be pressed again while the animation
                // plays.
                this._claimButton.Enabled = false;

                Singleton<GameAudioController>.Instance.PlayClaimButtonSound();
                // The currency burst starts at the current touch position, converted from screen
                // to world space with the drag camera.
                this._screen.Context.EconomyView.HardCurrencyExplossion(
                    reward, this._screen.Context.CameraDrag.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));

                // A short squash-and-bounce of the step icon. The icon rises by 60 and returns
                // through a two-loop yoyo, and the callback swaps in AchievedIcon partway through.
                DOTween.Sequence()
                    .Append(this._stepIconImage.rectTransform.DOScale(new Vector3(1.1f, 0.9f, 1f), 0.015f))
                    .Append(this._stepIconImage.rectTransform.DOScale(new Vector3(0.95f, 1.05f, 1f), 0.015f))
                    .Join(this._stepIconImage.rectTransform.DOAnchorPosY(60f, 0.15f).SetEase(Ease.OutFlash).SetLoops(2, LoopType.Yoyo))
                    .AppendCallback(
                        () =>
                            {
                                this._stepIconImage.sprite = this._buildingExpansion.AchievedIcon;
                            })
                    .Join(this._stepIconImage.rectTransform.DOScale(new Vector3(1.1f, 0.9f, 1f), 0.025f))
                    .Append(this._stepIconImage.rectTransform.DOScale(Vector3.one, 0.025f));

                // The collapse waits half a second after the bounce starts. Passing this
                // gameObject to Timing.CallDelayed ties the delayed call to this panel's object.
                Timing.CallDelayed(
                    0.5f,
                    () =>
                        {
                            // The two strokes slide out in opposite directions, 930 each way from
                            // centre.
                            DOTween.Sequence()
                                .Append(this._bottomStroke.DOAnchorPosX(-930f, 0.25f))
                                .Join(this._upperStroke.DOAnchorPosX(930f, 0.25f));

                            // The info text fades out before the completed text is shown and
                            // scaled to 1.
                            DOTween.Sequence()
                                .Append(this._infoText.DOFade(0f, 0.2f))
                                .AppendCallback(
                                    () =>
                                        {
                                            this._completedText.gameObject.SetActive(true);
                                        })
                                .Append(
                                    this._completedText.rectTransform.DOScale(1f, 0.3f)
                                        .SetEase(Ease.OutBack));

                            // Registers again for the shrink to height 300, so the container's
                            // layout follows the collapsing row frame by frame.
                            Singleton<UpdateManager>.Instance.Add(this);
                            this._claimTweener = DOTween.Sequence()
                                .Append(this.RectTransform.DOSizeDelta(new Vector2(this.RectTransform.sizeDelta.x, 300f), 0.3f))
                                .AppendCallback(
                                    () =>
                                        {
                                            Singleton<UpdateManager>.Instance.Remove(this);
                                            LayoutRebuilder.MarkLayoutForRebuild(this._screen.ExpansionsPanelsContainer);

                                            this._claimPanel.gameObject.SetActive(false);
                                            // The claim panel is hidden only once the row has
                                            // shrunk. The screen is then asked to activate the row
                                            // at the building's current reward index.
                                            this._screen.NextExpansionReward();
                                        })
                                .Join(this._expansionTitleBackground_Complete.DOFade(1f, 0.2f))
                                .Join(this._expansionTitleBackground_Active.DOFade(0f, 0.2f))
                                .OnComplete(
                                    () =>
                                        {
                                            // Deactivates the active background after it has faded
                                            // out, leaving the complete background on top.
                                            this._expansionTitleBackground_Active.gameObject.SetActive(false);
                                        });
                         
                            // Refreshes the list button whose position in the screen's button
                            // array equals the generator's Index.
                            this._screen.SetButtonExpansionValues(this._building.Generator.Index);
                        },
                    this.gameObject);
            }
        }

        /// <summary>
        /// Called each frame by UpdateManager only while registered during a resize. It marks the
        /// container for rebuild so sibling rows shift as this row's height changes.
        /// </summary>
        public void OnUpdate()
        {
            LayoutRebuilder.MarkLayoutForRebuild(this._screen.ExpansionsPanelsContainer);
        }
    }
}
