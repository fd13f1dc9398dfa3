/*
 * A screen that lists one expansion button per generator panel and can open a detail panel with
 * the expansions of a single building. A badge shows whether any building has a reward to claim.
 * Initialize creates the buttons and seeds the claimable count, and the static
 * ExpandGeneratorController.OnCanClaimRewardChange event then keeps that count current. Show and
 * Hide register with ViewManager, fade a dark overlay, scale the buildings panel and toggle camera
 * dragging; the close button appears only after the opening tween. ShowBuildingExpansions creates
 * one ExpansionPanel per expansion and HideBuildingExpansions destroys them, while
 * NextExpansionReward and SetButtonExpansionValues forward calls by index.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
  public class ExpansionsView : ScreenBehaviour
  {
    [SerializeField] private VerticalDraggableCamera _cameraDrag = null;
    [SerializeField] private Image _overlayImage = null;

    [SerializeField, BoxGroup("Buildings Panel")] private RectTransform _buildingsPanel = null;
    [SerializeField, BoxGroup("Buildings Panel")] private RectTransform _buldingsContainer = null;
    [SerializeField, BoxGroup("Buildings Panel")] private Button _closeButton = null;
    [SerializeField, BoxGroup("Buildings Panel")] private ExpansionBuildingButton _expansionBuildingButtonPrefab = null;

    [SerializeField, BoxGroup("Building Expansions Panel")] private RectTransform _buildingExpansionsPanel = null;
    [SerializeField, BoxGroup("Building Expansions Panel")] private TMP_Text _buildingNameText = null;
    [SerializeField, BoxGroup("Building Expansions Panel")] private Image _buildingIconImage = null;
    [SerializeField, BoxGroup("Building Expansions Panel")] private RectTransform _expansionsPanelsContainer = null;
    [SerializeField, BoxGroup("Building Expansions Panel")] private ExpansionPanel _expansionPanelPrefab = null;

    [SerializeField] private Image _notifyIcon = null;

    /// <summary>
    /// Guards Show and Hide so repeated calls don't replay sounds or tweens, or register with
    /// ViewManager twice.
    /// </summary>
    private bool _isVisible = false;
    public override event System.Action OnShow;
    public override event System.Action OnHide;

    /// <summary>
    /// Guards the detail panel the same way, so a second ShowBuildingExpansions call is ignored
    /// until HideBuildingExpansions runs.
    /// </summary>
    private bool _isBuildingExpansionsVisible = false;

    private Canvas _canvas = null;

    private ExpandGeneratorController _activeBuilding = null;
    private ExpansionBuildingButton[] _expansionBuildingButtons = null;
    private ExpansionPanel[] _expansionsPanels = null;

    /// <summary>
    /// Number of buildings whose reward can be claimed; the badge is shown while it is above zero.
    /// Initialize seeds it, then each claim-state notification moves it by one.
    /// </summary>
    private int _canClaimRewardCount;

    private void OnDestroy()
    {
      // The event is static, so without this its delegate would keep pointing at this destroyed
      // view.
      ExpandGeneratorController.OnCanClaimRewardChange -= Building_OnCanClaimRewardChange;
    }

    private void Awake()
    {
      _canvas = GetComponent<Canvas>();
    }

    public void Initialize()
    {
      // Buttons are stored in GeneratorsPanels order, so index i in Show and in
      // SetButtonExpansionValues refers to the same generator.
      _expansionBuildingButtons = new ExpansionBuildingButton[FindObjectOfType<GeneratorsView>().GeneratorsPanels.Length];

      for (int i = 0; i < FindObjectOfType<GeneratorsView>().GeneratorsPanels.Length; i++)
      {
        GeneratorPanel generatorPanel = FindObjectOfType<GeneratorsView>().GeneratorsPanels[i];

        ExpansionBuildingButton expansionBuildingButton = Instantiate(_expansionBuildingButtonPrefab, _buldingsContainer);

        expansionBuildingButton.Initialize(generatorPanel.Building);

        _expansionBuildingButtons[i] = expansionBuildingButton;

        if (generatorPanel.Building.CanClaimReward)
        {
          _canClaimRewardCount++;
        }

        // This handler refreshes the badge from the claimable count across all buildings.
        generatorPanel.Building.OnCanExpandChange += canExpand =>
        {
          _notifyIcon.gameObject.SetActive(_canClaimRewardCount > 0);
        };
      }

      // Subscribed after the seeding loop, so later notifications are applied on top of the count
      // taken at Initialize.
      ExpandGeneratorController.OnCanClaimRewardChange += Building_OnCanClaimRewardChange;

      _notifyIcon.gameObject.SetActive(_canClaimRewardCount > 0);
    }

    private void Building_OnCanClaimRewardChange(ExpandGeneratorController building)
    {
      // Each notification moves the count by one. For example, two claimable buildings give 2; one
      // false notification leaves 1 and the badge stays on; a second leaves 0 and hides the badge.
      if (building.CanClaimReward)
      {
        _canClaimRewardCount = _canClaimRewardCount + 1;

        _notifyIcon.gameObject.SetActive(true);
      }
      else
      {
        _canClaimRewardCount = _canClaimRewardCount - 1;

        // Using <= rather than == keeps the badge hidden even if the count drops below zero.
        if (_canClaimRewardCount <= 0)
        {
          _notifyIcon.gameObject.SetActive(false);
        }
      }
    }

    public override bool Show()
    {
      if (!_isVisible)
      {
        Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

        _isVisible = true;

        ViewManager.Add(this, ViewManager.EScreen.expansion);

        // The close button starts hidden at zero scale and pops in only when the buildings panel's
        // opening tween completes.
        _closeButton.gameObject.SetActive(false);
        _closeButton.RectTransform.localScale = Vector3.zero;

        for (int i = 0; i < FindObjectOfType<GeneratorsView>().GeneratorsPanels.Length; i++)
        {
          // Step values on every building button are refreshed each time the screen opens.
          _expansionBuildingButtons[i].SetStepValues();
        }

        // Camera drag is off while the screen is open; Hide turns it back on only after the
        // overlay has faded out.
        _cameraDrag.EnableDrag = false;

        // The overlay starts as fully transparent black and fades to 0.8 alpha over 0.25 seconds.
        _overlayImage.color = new Color(0, 0, 0, 0);
        _overlayImage.gameObject.SetActive(true);

        _overlayImage.DOFade(0.8f, 0.25f);

        // The panel starts flattened (Y scale 0) and grows to full height with an OutBack
        // overshoot; this reset is also needed because Hide shrinks all axes to 0.
        _buildingsPanel.localScale = new Vector3(1f, 0f, 1f);
        _buildingsPanel.gameObject.SetActive(true);

        _buildingsPanel.DOScaleY(1f, 0.25f).SetEase(Ease.OutBack).OnComplete(() =>
        {
          _closeButton.gameObject.SetActive(true);
          _closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        });

        // OnShow fires right away, while OnHide waits for the closing tween.
        if (OnShow != null)
        {
          OnShow();
        }
        return true;
      }
      return false;
    }

    public override void Hide()
    {
      if (_isVisible)
      {
        _isVisible = false;

        ViewManager.Remove(this);

        Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

        // Closes any open building detail first, which also destroys its expansion panels.
        HideBuildingExpansions();

        // OnHide is raised only after the shrink finishes and the panel is deactivated.
        _buildingsPanel.DOScale(0f, 0.25f).OnComplete(() =>
        {
          _buildingsPanel.gameObject.SetActive(false);

          if (OnHide != null)
          {
            OnHide();
          }
        });

        _overlayImage.DOFade(0f, 0.25f).OnComplete(() =>
        {
          _overlayImage.gameObject.SetActive(false);

          _cameraDrag.EnableDrag = true;
        });
      }
    }

    public void ShowBuildingExpansions(ExpandGeneratorController building)
    {
      if (!_isBuildingExpansionsVisible)
      {
        Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

        _isBuildingExpansionsVisible = true;

        _activeBuilding = building;

        _buildingNameText.text = _activeBuilding.Generator.Model.Name;

        _buildingIconImage.sprite = _activeBuilding.Generator.Model.Icon;

        // One panel per expansion, in the same order as building.Expansions, so
        // NextExpansionReward can index them by CurrentRewardIndex.
        _expansionsPanels = new ExpansionPanel[building.Expansions.Length];

        for (int i = 0; i < building.Expansions.Length; i++)
        {
          _expansionsPanels[i] = Instantiate(_expansionPanelPrefab, _expansionsPanelsContainer);

          _expansionsPanels[i].Initialize(building, building.Expansions[i]);
        }

        _buildingExpansionsPanel.gameObject.SetActive(true);

        // The close button stays hidden while the detail panel is open; HideBuildingExpansions
        // pops it back in.
        _closeButton.gameObject.SetActive(false);
      }
    }

    public void HideBuildingExpansions()
    {
      if (_isBuildingExpansionsVisible)
      {
        Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

        _isBuildingExpansionsVisible = false;

        _expansionsPanels = null;
        _activeBuilding = null;

        _buildingExpansionsPanel.gameObject.SetActive(false);

        // Unity's Destroy takes effect at the end of the frame, so childCount stays the same
        // during the loop and every child is visited.
        for (int i = 0; i < _expansionsPanelsContainer.childCount; i++)
        {
          Destroy(_expansionsPanelsContainer.GetChild(i).gameObject);
        }

        _buildingNameText.text = string.Empty;

        _buildingIconImage.sprite = null;

        _closeButton.RectTransform.localScale = Vector3.zero;

        _closeButton.gameObject.SetActive(true);
        _closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
      }
    }

    public void NextExpansionReward()
    {
      // Does nothing when no detail panel is open or when the index is past the last panel; for
      // example, with 3 expansions, CurrentRewardIndex 3 is ignored.
      if (_activeBuilding != null && _activeBuilding.CurrentRewardIndex < _expansionsPanels.Length)
      {
        _expansionsPanels[_activeBuilding.CurrentRewardIndex].ActivateReward();
      }
    }

    public void SetButtonExpansionValues(int index)
    {
      _expansionBuildingButtons[index].SetStepValues();
    }
  }
}
