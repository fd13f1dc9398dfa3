/*
 * Shows the expansions UI on two levels. The first is a list with one button per generator
 * controller, built once in Setup. The second is a detail panel with one ExpandGeneratorPanel per
 * expansion of the chosen building, rebuilt each time it opens. Show and Hide are guarded by
 * _isVisible, so repeated calls do nothing. Hide reports to the owning ExpandGeneratorsView at its
 * start and at the end of its tween, and that view then destroys the screen.
 */
namespace com.RalleVel.DeathTycoon
{
    using System;

    using DG.Tweening;

    using Sirenix.OdinInspector;

    using TMPro;

    using UnityEngine;
    using UnityEngine.UI;

    public class ExpandGeneratorsScreen : ScreenBehaviour
    {
        [SerializeField]
        private Image _overlayImage;
        [SerializeField, BoxGroup("Buildings Panel")]
        private RectTransform _buildingsPanel;
        [SerializeField, BoxGroup("Buildings Panel")]
        private RectTransform _buldingsContainer;
        [SerializeField, BoxGroup("Buildings Panel")]
        private Button _closeButton;
        [SerializeField, BoxGroup("Buildings Panel")]
        private ExpandGeneratorButton _expansionBuildingButtonPrefab;
        [SerializeField, BoxGroup("Building Expansions Panel")]
        private RectTransform _buildingExpansionsPanel;
        [SerializeField, BoxGroup("Building Expansions Panel")]
        private TMP_Text _buildingNameText;
        [SerializeField, BoxGroup("Building Expansions Panel")]
        private Image _buildingIconImage;
        [SerializeField, BoxGroup("Building Expansions Panel")]
        private RectTransform _expansionsPanelsContainer;
        [SerializeField, BoxGroup("Building Expansions Panel")]
        private ExpandGeneratorPanel _expansionPanelPrefab;
        
        private ExpandGeneratorsView _context;

        private bool _isVisible;
        private bool _isBuildingExpansionsVisible;
        private ExpandGeneratorController _activeBuilding;

        /// <summary>
        /// Filled in Setup and indexed in the same order as the module's Controllers array.
        /// </summary>
        private ExpandGeneratorButton[] _expansionBuildingButtons;
        /// <summary>
        /// Holds the panels of the open building, indexed by expansion position; it is null while
        /// the detail panel is closed.
        /// </summary>
        private ExpandGeneratorPanel[] _expansionsPanels;
        
        private int _canClaimRewardCount;

        public RectTransform ExpansionsPanelsContainer
        {
            get { return this._expansionsPanelsContainer; }
        }

        public ExpandGeneratorsView Context
        {
            get { return this._context; }
        }

        public override event Action OnShow;
        public override event Action OnHide;

        /// <summary>
        /// Must run before Show, because Show and SetButtonExpansionValues read the button array
        /// that this method fills.
        /// </summary>
        public void Setup(ExpandGeneratorsView context)
        {
            this._context = context;

            this._expansionBuildingButtons = new ExpandGeneratorButton[this._context.ExpandGeneratorsModule.Controllers.Length];
            for (var i = 0; i < this._context.ExpandGeneratorsModule.Controllers.Length; ++i)
            {
                var buildingButton = Instantiate(this._expansionBuildingButtonPrefab, this._buldingsContainer);
                buildingButton.Initialize(this, this._context.ExpandGeneratorsModule.Controllers[i]);
                this._expansionBuildingButtons[i] = buildingButton;
            }
        }

        /// <summary>
        /// Returns true only when the screen goes from hidden to visible; a second call while
        /// visible returns false and changes nothing.
        /// </summary>
        public override bool Show()
        {
            if (!this._isVisible)
            {
                this._isVisible = true;

                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                // The close button stays hidden at scale zero until the list has finished opening,
                // then it pops in with an overshoot ease.
                this._closeButton.gameObject.SetActive(false);
                this._closeButton.RectTransform.localScale = Vector3.zero;

                for (var i = 0; i < this._context.ExpandGeneratorsModule.Controllers.Length; ++i)
                {
                    // The step values of each button are refreshed on every opening.
                    this._expansionBuildingButtons[i].SetStepValues();
                }
                
                // The overlay fades from fully clear black to 0.8 alpha over 0.25 seconds.
                this._overlayImage.color = new Color(0f, 0f, 0f, 0f);
                this._overlayImage.gameObject.SetActive(true);
                this._overlayImage.DOFade(0.8f, 0.25f);

                // The list opens by growing its Y scale from 0 to 1.
                this._buildingsPanel.localScale = new Vector3(1f, 0f, 1f);
                this._buildingsPanel.gameObject.SetActive(true);
                this._buildingsPanel.DOScaleY(1f, 0.25f).SetEase(Ease.OutBack)
                    .OnComplete(
                        () =>
                            {
                                this._closeButton.gameObject.SetActive(true);
                                this._closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                            });
                
                if (this.OnShow != null)
                {
                    this.OnShow();
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells the view to start hiding and closes any open detail panel, then shrinks the list.
        /// The tween's completion handler deactivates the list and overlay, calls the view's
        /// HideEnd and raises OnHide.
        /// </summary>
        public override void Hide()
        {
            if (this._isVisible)
            {
                this._isVisible = false;
                this._context.HideStart();
                
                Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

                this.HideBuildingExpansions();
                
                DOTween.Sequence()
                    .Append(this._buildingsPanel.DOScale(0f, 0.25f))
                    .Join(this._buildingsPanel.DOScale(0f, 0.25f))
                    .OnComplete(
                        () =>
                            {
                                this._buildingsPanel.gameObject.SetActive(false);
                                this._overlayImage.gameObject.SetActive(false);

                                // HideEnd destroys this screen's gameObject; the OnHide call below
                                // still runs in this same callback.
                                this._context.HideEnd();

                                if (this.OnHide != null)
                                {
                                    this.OnHide();
                                } 
                            });
            }
        }

        /// <summary>
        /// Ignored while a detail panel is already open, so it must be closed before another
        /// building can be shown.
        /// </summary>
        public void ShowBuildingExpansions(ExpandGeneratorController building)
        {
            if (!this._isBuildingExpansionsVisible)
            {
                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                this._isBuildingExpansionsVisible = true;
                this._activeBuilding = building;
                this._buildingNameText.text = this._activeBuilding.Generator.Model.Name;
                this._buildingIconImage.sprite = this._activeBuilding.Generator.Model.Icon;

                // Each panel gets the building and its expansion at the same position, and
                // Initialize picks its look from the building's CurrentRewardIndex.
                this._expansionsPanels = new ExpandGeneratorPanel[building.Expansions.Length];
                for (var i = 0; i < building.Expansions.Length; ++i)
                {
                    this._expansionsPanels[i] = Instantiate(this._expansionPanelPrefab, this._expansionsPanelsContainer);
                    this._expansionsPanels[i].Initialize(this, building, building.Expansions[i]);
                }

                this._buildingExpansionsPanel.gameObject.SetActive(true);
                // The close button is hidden while the detail panel is open;
                // HideBuildingExpansions brings it back.
                this._closeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears the active building and panel array first, which makes NextExpansionReward do
        /// nothing after this point.
        /// </summary>
        public void HideBuildingExpansions()
        {
            if (this._isBuildingExpansionsVisible)
            {
                Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

                this._isBuildingExpansionsVisible = false;
                this._expansionsPanels = null;
                this._activeBuilding = null;
                this._buildingExpansionsPanel.gameObject.SetActive(false);
                
                // Unity defers Destroy to the end of the frame, so childCount stays constant and
                // the loop visits every panel.
                for (var i = 0; i < this._expansionsPanelsContainer.childCount; ++i)
                {
                    Destroy(this._expansionsPanelsContainer.GetChild(i).gameObject);
                }

                this._buildingNameText.text = string.Empty;
                this._buildingIconImage.sprite = null;
                
                this._closeButton.RectTransform.localScale = Vector3.zero;
                this._closeButton.gameObject.SetActive(true);
                this._closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
            }
        }

        /// <summary>
        /// The panel at CurrentRewardIndex is activated only while a building is shown and that
        /// index is within the panel array; past the last expansion nothing happens.
        /// </summary>
        public void NextExpansionReward()
        {
            if (this._activeBuilding != null && this._activeBuilding.CurrentRewardIndex < this._expansionsPanels.Length)
            {
                this._expansionsPanels[this._activeBuilding.CurrentRewardIndex].ActivateReward();
            }
        }

        /// <summary>
        /// Index must be a position in the button array built in Setup.
        /// </summary>
        public void SetButtonExpansionValues(int index)
        {
            this._expansionBuildingButtons[index].SetStepValues();
        }
    }
}
