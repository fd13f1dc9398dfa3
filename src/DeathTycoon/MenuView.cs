/*
 * Drives the bottom menu. It opens one sub-panel at a time (improvements, cards or store), slides
 * the menu panel in over a fading overlay with DOTween, swaps the game button for a close button,
 * and disables camera dragging while open. Each Switch method first calls SwitchPanelView, which
 * either closes the whole menu or moves the selection and hides the previous panel; only after
 * that are the sub-view and the menu shown. Show and Hide add the menu to and remove it from
 * ViewManager. They raise OnShow and OnHide only when their animations end.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class MenuView : ScreenBehaviour
    {
        [SerializeField] private ImprovesView _improvesView;
        [SerializeField] private CardsView _cardsView;
        [SerializeField] private StoreView _storeView;
        [SerializeField] private SettingsView _settingsView;

        [SerializeField] private Image _overlayImage;
        [SerializeField] private RectTransform _menuPanel;
        [SerializeField] private VerticalDraggableCamera _cameraDrag;


        [SerializeField] private SelectMenuButton _closeSelectButton;
        [SerializeField] private SelectMenuButton _gameSelectButton;
        [SerializeField] private SelectMenuButton _improvesSelectButton;
        [SerializeField] private SelectMenuButton _cardsSelectButton;
        [SerializeField] private SelectMenuButton _storeSelectButton;

        [SerializeField] private Warning _improvesWarning;
        [SerializeField] private Warning _cardsWarning;
        [SerializeField] private Warning _shopWarning;


        private Sequence _openingSequence;

        private SelectMenuButton _currentSelectButton;
        private ScreenBehaviour _currentPanel;

        /// <summary>
        /// The flag is set at the start of Show and Hide, not when the animation ends, so a second
        /// call during an animation is judged by the target state.
        /// </summary>
        private bool _isVisible;

        public bool IsVisible => _isVisible;

        public override event Action OnShow;

        public override event Action OnHide;
    
        /// <summary>
        /// Returns false when the menu was closed instead of switched, so the caller shows nothing.
        /// Example: with the store open, tapping store hides the menu. Tapping cards instead
        /// unselects the store button, hides the store panel and returns true.
        /// </summary>
        private bool SwitchPanelView(ScreenBehaviour panel, SelectMenuButton selectButton)
        {
            if (_isVisible && _currentPanel == panel)
            {
                Hide();
                return false;
            }
            else
            {
                if (_currentSelectButton != null)
                {
                    _currentSelectButton.Unselect();
                }
                _currentSelectButton = selectButton;
                _currentSelectButton.Select();

                if (_currentPanel != null)
                {
                    _currentPanel.Hide();
                }
                _currentPanel = panel;

                return true;
            }
        }

        public override bool Show()
        {
            if (IsVisible == false)
            {
                _isVisible = true;

                ViewManager.Add(this);

                _cameraDrag.EnableDrag = false;

                // The close button is active only if an earlier open finished its swap. Otherwise
                // the game button animates out and is replaced by the close button; its Selected
                // is set false first so it appears in the unselected pose without animating.
                if (_closeSelectButton.gameObject.activeSelf)
                {
                    _closeSelectButton.Unselect();
                }
                else
                {
                    _gameSelectButton.Unselect(() =>
                    {
                        _gameSelectButton.gameObject.SetActive(false);

                        _closeSelectButton.Selected = false;
                        _closeSelectButton.gameObject.SetActive(true);
                    });
                }

                // Killing the running sequence also cancels its OnComplete, so an interrupted
                // close cannot deactivate the panel after this open has begun.
                if (_openingSequence != null)
                {
                    _openingSequence.Kill();
                }
                _overlayImage.gameObject.SetActive(true);
                _menuPanel.gameObject.SetActive(true);

                // The overlay fade and the panel slide run together for 0.25 s. OutBack overshoots
                // past y 0 before settling, and OnShow fires only when the whole sequence has
                // ended.
                _openingSequence = DOTween.Sequence().Append(_overlayImage.DOFade(1f, 0.25f)).Join(_menuPanel.DOAnchorPosY(0, 0.25f).SetEase(Ease.OutBack)).OnComplete(() =>
                {
                    _openingSequence = null;

                    OnShow?.Invoke();
                });

                Singleton<GameAudioController>.Instance.PlayPanelOpenSound();

                return true;
            }
            else
            {
                // The menu is already open, as when a Switch method changes panels while the menu
                // is up, so only a button sound plays.
                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                return false;
            }
        }

        public void SwitchUpgradesView()
        {
            if (SwitchPanelView(_improvesView.Screen, _improvesSelectButton))
            {
                _improvesView.Show();
                Show();
            }
        }
        public void SwitchCardsView()
        {
            if (SwitchPanelView(_cardsView.Screen, _cardsSelectButton))
            {
                _cardsView.Show();
                Show();
            }
        }
        public void SwitchStoreView()
        {
            if (SwitchPanelView(_storeView.Screen, _storeSelectButton))
            {
                _storeView.Show();
                Show();
            }
        }

        public void ShowSettings()
        {
            _settingsView.Show();
        }

        public override void Hide()
        {
            if (IsVisible)
            {
                _isVisible = false;

                ViewManager.Remove(this);

                if (_currentSelectButton != null)
                {
                    _currentSelectButton.Unselect();
                }

                if (_openingSequence != null)
                {
                    _openingSequence.Kill();
                }
                _openingSequence = DOTween.Sequence().Append(_overlayImage.DOFade(0f, 0.25f)).Join(_overlayImage.DOFade(0f, 0.25f));

                // A panel above y 0 is still in the OutBack overshoot of an interrupted open, so
                // it slides down to -1300 with the default ease. Otherwise InBack first moves it
                // slightly up before the drop.
                if (_menuPanel.anchoredPosition.y > 0)
                {
                    _openingSequence.Join(_menuPanel.DOAnchorPosY(-1300, 0.25f));
                }
                else
                {
                    _openingSequence.Join(_menuPanel.DOAnchorPosY(-1300, 0.25f).SetEase(Ease.InBack));
                }

                // The current sub-panel is hidden only after the slide finishes, so its content
                // stays visible while the menu moves out.
                _openingSequence.OnComplete(() =>
                {
                    _openingSequence = null;

                    _overlayImage.gameObject.SetActive(false);
                    _menuPanel.gameObject.SetActive(false);

                    if (_currentPanel != null)
                    {
                        _currentPanel.Hide();
                    }
                    _currentPanel = null;

                    OnHide?.Invoke();
                });

                Singleton<GameAudioController>.Instance.PlayPanelCloseSound();

                // This mirrors the swap in Show: the close button animates to selected, then gives
                // way to the game button, which is set selected without animation.
                if (_gameSelectButton.gameObject.activeSelf)
                {
                    _gameSelectButton.Select();
                }
                else
                {
                    _closeSelectButton.Select(() =>
                    {
                        _closeSelectButton.gameObject.SetActive(false);

                        _gameSelectButton.Selected = true;
                        _gameSelectButton.gameObject.SetActive(true);
                    });
                }

                _cameraDrag.EnableDrag = true;
            }
        }

        /// <summary>
        /// Each locked warning shows its own Warning and plays the shared warning sound.
        /// </summary>
        public void ShowImprovesLockedWarning()
        {
            _improvesWarning.Show();

            Singleton<GameAudioController>.Instance.PlayWarningSound();
        }
        public void ShowCardsLockedWarning(){
                _cardsWarning.Show();

                Singleton<GameAudioController>.Instance.PlayWarningSound();
        }
        public void ShowStoreLockedWarning(){
                _shopWarning.Show();

                Singleton<GameAudioController>.Instance.PlayWarningSound();
        }
    }
}
