/*
 * One clickable card slot in the deck. Setup instantiates the normal or legendary CardPanel visual
 * as a child and subscribes to the Card's enable, quantity and level events, which keep the info
 * button, level-up text and notify state in line with the card. Subscriptions follow the
 * component's active state: OnEnable adds them and OnDisable and OnDestroy remove them.
 * ShowCardInfo marks the card as viewed, clears the notification, records which level was seen,
 * and opens the card info view.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class InteractableCardPanel : BetterBehaviour
    {
        [SerializeField] private Button _showInfoButton;

        [SerializeField] private TMP_Text _levelUpText;

        [SerializeField] private Image _notifyIcon;

        private bool _notify;

        /// <summary>
        /// Static, so one listener receives Notify changes from every panel instance.
        /// </summary>
        public static event Action<InteractableCardPanel> OnNotifyChanges;

        public bool Notify
        {
            get => _notify;
            private set
            {
                // OnNotifyChanges is raised only when the value actually changes.
                if (_notify != value)
                {
                    _notify = value;

                    if (OnNotifyChanges != null)
                    {
                        OnNotifyChanges(this);
                    }
                }
            }
        }

        private Card _card;

        private CardInfoView _cardInfoView;
        private CardPanel _cardPanel;

        private void OnDestroy()
        {
            if (_card != null)
            {
                _card.OnEnable -= Card_OnEnable;
                _card.OnQuantityChange -= Card_OnQuantityChange;
                _card.OnLevelChange -= Card_OnLevelChange;
            }
        }

        private void OnDisable()
        {
            if (_card != null)
            {
                _card.OnEnable -= Card_OnEnable;
                _card.OnQuantityChange -= Card_OnQuantityChange;
                _card.OnLevelChange -= Card_OnLevelChange;
            }
        }

        private void OnEnable()
        {
            // _card is null until Setup, so an activation before Setup subscribes nothing.
            if (_card != null)
            {
                _card.OnEnable += Card_OnEnable;
                _card.OnQuantityChange += Card_OnQuantityChange;
                _card.OnLevelChange += Card_OnLevelChange;
            }
        }

        public void Setup(Card card, CardInfoView cardInfoView)
        {
            _card = card;

            _cardInfoView = cardInfoView;

            if (card.Model.Rarity.IsLegendary)
            {
                _cardPanel = Instantiate(CardsView.LegendaryCardPanelPrefab, Transform);
            }
            else
            {
                _cardPanel = Instantiate(CardsView.CardPanelPrefab, Transform);
            }

            // Moves the card visual to the first sibling so it draws behind the panel's button,
            // texts and icon.
            _cardPanel.RectTransform.SetAsFirstSibling();

            _cardPanel.RectTransform.sizeDelta = new Vector2(240, 375);
            _cardPanel.RectTransform.anchoredPosition = new Vector2(0, 24);

            _showInfoButton.ChangeRescaleObject(_cardPanel.RectTransform);

            _cardPanel.Init(card);

            _levelUpText.gameObject.SetActive(_card.CanUpgrade);

            _showInfoButton.Enabled = _card.Enabled;

            // Cards at level 0 keep Notify false. For example, a card with Level 3,
            // LevelUpgradeNotified 3 and CanUpgrade gives canUpgradeNotify true and shows the
            // icon.
            if (_card.Level > 0)
            {
                bool canUpgradeNotify = _card.CanUpgrade && _card.Level >= _card.LevelUpgradeNotified;
                Notify = !_card.Viewed || canUpgradeNotify;
                _notifyIcon.gameObject.SetActive(canUpgradeNotify);
            }

            // Setup subscribes directly only when the panel is already active; otherwise OnEnable
            // subscribes once the panel is activated, so the handlers are only attached once.
            if (isActiveAndEnabled)
            {
                _card.OnEnable += Card_OnEnable;
                _card.OnQuantityChange += Card_OnQuantityChange;
                _card.OnLevelChange += Card_OnLevelChange;
            }
        }

        private void Card_OnEnable(Card card)
        {
            _showInfoButton.Enabled = _card.Enabled;
        }

        private void Card_OnQuantityChange(Card card, int change)
        {
            if (_card.CanUpgrade)
            {
                // After ShowCardInfo sets LevelUpgradeNotified to Level + 1, new quantity does not
                // notify again until the card reaches that level.
                Notify = _card.Level >= _card.LevelUpgradeNotified;
                _notifyIcon.gameObject.SetActive(_notify);
                _levelUpText.gameObject.SetActive(true);
            }
            else
            {
                _levelUpText.gameObject.SetActive(false);
            }
        }

        private void Card_OnLevelChange(Card card)
        {
            _levelUpText.gameObject.SetActive(_card.CanUpgrade);
            // A level change ties Notify only to whether the card was viewed and leaves the
            // upgrade icon unchanged.
            Notify = !_card.Viewed;
        }

        public void ShowCardInfo()
        {
            GameAudioController.Instance.PlayGenericButtonSound();

            _card.Viewed = true;
            Notify = false;
            _notifyIcon.gameObject.SetActive(false);
            if (_card.CanUpgrade)
            {
                // Suppresses the upgrade notification for the current level; it returns once the
                // card reaches the next level.
                _card.LevelUpgradeNotified = _card.Level + 1;
            }
            else if (_card.Level == 1)
            {
                _card.LevelUpgradeNotified = 1;
            }

            _cardInfoView.Show(_card);
        }
    }
}
