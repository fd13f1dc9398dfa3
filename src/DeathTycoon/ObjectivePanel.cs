/*
 * Shows one objective row in one of three states: completed when its index is below the
 * controller's reward index, claimable when it equals that index and the controller can claim, and
 * locked otherwise. Setup fills the reward visuals for the reward type, sets the state and
 * subscribes to the controller's reward-change event. ClaimReward claims through the controller
 * and animates the row to completed. Because a claim advances the reward index, the event then
 * lets the next row animate its claim button in.
 */
using com.RalleVel.GameFramework;
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivePanel : BetterBehaviour
    {
        //VARIABLES AND PROPERTIES
        [SerializeField]
        private TMP_Text _requiredLevelText;
        [SerializeField, BoxGroup("Locked Panel")]
        private RectTransform _lockedPanel;
        [SerializeField, BoxGroup("Locked Panel")]
        private Image _lockedRewardIcon;
        [SerializeField, BoxGroup("Locked Panel")]
        private TMP_Text _lockedRewardText;
        [SerializeField, BoxGroup("Complete Button")]
        private Button _completeButton;
        [SerializeField, BoxGroup("Complete Button")]
        private Image _completeRewardIcon;
        [SerializeField, BoxGroup("Complete Button")]
        private TMP_Text _completeRewardText;
        [SerializeField, BoxGroup("Completed Panel")]
        private RectTransform _completedPanel;
        [SerializeField, BoxGroup("Completed Panel")]
        private Image _openIcon;
        [SerializeField, BoxGroup("Completed Panel")]
        private Image _completeIcon;

        private ObjectivesScreen _screen;
        private Objective _objective;
        private GeneratorObjectivesController _generatorObjectives;

        //UNITY METHODS
        private void OnDestroy()
        {
            if (_generatorObjectives != null)
                _generatorObjectives.OnCurrentRewardChange -= GeneratorObjectives_OnCurrentRewardChange;
        }

        private void OnDisable()
        {
            // Unsubscribing on disable keeps hidden pooled panels from reacting; Setup subscribes
            // again when the panel is reused.
            if (_generatorObjectives != null)
                _generatorObjectives.OnCurrentRewardChange -= GeneratorObjectives_OnCurrentRewardChange;
        }

        //PRIVATE METHODS
        private void SetState()
        {
            // Example: with reward index 2, rows 0 and 1 show completed, row 2 shows the button
            // only if a reward can be claimed, and rows 3 and up stay locked.
            if (_objective.Index < _generatorObjectives.CurrentRewardIndex)
            {
                _lockedPanel.gameObject.SetActive(false);
                _completeButton.gameObject.SetActive(false);
                _completedPanel.gameObject.SetActive(true);
            }
            else if (_objective.Index == _generatorObjectives.CurrentRewardIndex && _generatorObjectives.CanClaimReward)
            {
                _lockedPanel.gameObject.SetActive(false);
                _completeButton.gameObject.SetActive(true);
                _completedPanel.gameObject.SetActive(false);
                // Resets the scale and interactivity that an earlier claim or pop-in animation may
                // have changed.
                _completeButton.transform.localScale = Vector3.one;
                _completeButton.Enabled = true;
            }
            else
            {
                _lockedPanel.gameObject.SetActive(true);
                _completeButton.gameObject.SetActive(false);
                _completedPanel.gameObject.SetActive(false);
            }
        }

        //SIGNALS LISTENER
        private void GeneratorObjectives_OnCurrentRewardChange()
        {
            // Pops the claim button in from scale 0 to 1 over 0.2 seconds, and hides the locked
            // panel only after the pop finishes, so the panel stays under the button until then.
            if (_objective.Index == _generatorObjectives.CurrentRewardIndex && _generatorObjectives.CanClaimReward)
            {
                _completeButton.Enabled = true;
                _completeButton.transform.localScale = Vector3.zero;
                _completeButton.gameObject.SetActive(true);
                _completeButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _lockedPanel.gameObject.SetActive(false);
                });
            }
        }

        //METHODS
        public void Setup(ObjectivesScreen screen, Objective objective, GeneratorObjectivesController generatorObjectives)
        {
            _screen = screen;

            // The previous controller's handler is removed first, since a pooled panel can be set
            // up for different controllers and would otherwise react to both.
            if (_generatorObjectives != null)
                _generatorObjectives.OnCurrentRewardChange -= GeneratorObjectives_OnCurrentRewardChange;

            _objective = objective;
            _generatorObjectives = generatorObjectives;
            _requiredLevelText.text = _objective.RequiredGeneratorLevel.ToString();

            switch (_objective.RewardType)
            {
                case Objective.ERewardType.Currency:
                    // The amount follows a TextMeshPro sprite tag, and the same text serves both
                    // the locked view and the claim view.
                    string rewardText = string.Format("<sprite name=HardCurrency>{0}", BigNumbersHelper.FormatWithSuffix(_objective.CurrencyReward, false));
                    _lockedRewardText.text = rewardText;
                    _lockedRewardText.gameObject.SetActive(true);
                    _lockedRewardIcon.sprite = null;
                    _lockedRewardIcon.gameObject.SetActive(false);
                    _completeRewardText.text = rewardText;
                    _completeRewardText.gameObject.SetActive(true);
                    _completeRewardIcon.sprite = null;
                    _completeRewardIcon.gameObject.SetActive(false);
                    _openIcon.sprite = null;
                    _openIcon.gameObject.SetActive(false);
                    _completeIcon.gameObject.SetActive(true);
                    break;
                case Objective.ERewardType.CardsPack:
                    _lockedRewardText.text = string.Empty;
                    _lockedRewardText.gameObject.SetActive(false);
                    // Cards-pack rewards use the pack's closed icon in the locked and claim views,
                    // and its open icon in the completed view.
                    _lockedRewardIcon.sprite = _objective.CardsPackReward.CloseIcon;
                    _lockedRewardIcon.gameObject.SetActive(true);
                    _completeRewardText.text = string.Empty;
                    _completeRewardText.gameObject.SetActive(false);
                    _completeRewardIcon.sprite = _objective.CardsPackReward.CloseIcon;
                    _completeRewardIcon.gameObject.SetActive(true);
                    _openIcon.sprite = _objective.CardsPackReward.OpenIcon;
                    _openIcon.gameObject.SetActive(true);
                    _completeIcon.gameObject.SetActive(false);
                    break;
            }

            SetState();

            _generatorObjectives.OnCurrentRewardChange += GeneratorObjectives_OnCurrentRewardChange;
        }

        public void ClaimReward()
        {
            // Disabled first, so a second tap cannot claim again before the row hides its button.
            _completeButton.Enabled = false;
            Singleton<GameAudioController>.Instance.PlayClaimButtonSound();
            switch (_objective.RewardType)
            {
                case Objective.ERewardType.Currency:
                    _generatorObjectives.ClaimReward();
                    // The burst starts at the touch position, converted to world space through the
                    // drag camera.
                    _screen.Context.EconomyView.HardCurrencyExplossion(_objective.CurrencyReward,
                                                                        _screen.Context.CameraDrag.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));
                    // The completed icon starts at scale 0; the button shrinks over 0.1 seconds
                    // and is hidden, and then the icon pops to full size over 0.2 seconds.
                    _completeIcon.transform.localScale = Vector3.zero;
                    _completedPanel.gameObject.SetActive(true);
                    _completeButton.Transform.DOScale(0, 0.1f).OnComplete(() =>
                    {
                        _completeButton.gameObject.SetActive(false);
                        _completeIcon.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
                    });
                    break;
                case Objective.ERewardType.CardsPack:
                    CardsPackController controller;
                    Dictionary<CardModel, int> cardsQuantity;
                    _generatorObjectives.ClaimReward(out controller, out cardsQuantity);
                    // The open-packs view takes a map from pack controller to card quantities, so
                    // the single pack is wrapped in one.
                    Dictionary<CardsPackController, Dictionary<CardModel, int>> packRewards = new Dictionary<CardsPackController, Dictionary<CardModel, int>>();
                    packRewards.Add(controller, cardsQuantity);
                    _screen.Context.OpenCardsPacksView.Show(packRewards);
                    _completeButton.gameObject.SetActive(false);
                    _completedPanel.gameObject.SetActive(true);
                    break;
            }

        }
    }
}
