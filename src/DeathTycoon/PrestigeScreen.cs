/*
 * Drives the prestige (reset) screen: a map of location entrances with a pointer, a reset panel
 * showing progress toward the next reset, a confirmation panel, and a post-reset sequence that
 * ends by reloading the game scene. Setup must run first, because every other method reads the
 * PrestigeView context it stores. Show and Hide animate the main panel in and out.
 * ShowConfirmReset and HideConfirmReset swap the main controls with the confirmation panel.
 * Prestige performs the reset through the prestige controller, then chains the map callbacks
 * (currency count-up, location progress, optional unlock, pointer move, next entrance) before
 * fading out.
 */
namespace com.RalleVel.DeathTycoon
{
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Sirenix.OdinInspector;
    using com.RalleVel.GameFramework;
    using System.Collections;
    using MEC;

    public class PrestigeScreen : ScreenBehaviour
    {
        [SerializeField, BoxGroup("Screen")] private CanvasGroup _resetPanel;
        [SerializeField, BoxGroup("Screen")] private TMP_Text _resetCurrencyText;
        [SerializeField, BoxGroup("Screen")] private TMP_Text _bonusText;

        [SerializeField, BoxGroup("Map")] private LocationView[] _entrances;
        [SerializeField, BoxGroup("Map")] private RectTransform _currentEntrancePointer;
        [SerializeField, BoxGroup("Map")] private CyclicMove _pointerCyclicMove;

        [SerializeField, BoxGroup("Reset Panel")] private RectTransform _resetProgressPanel;
        [SerializeField, BoxGroup("Reset Panel")] private TMP_Text _resetProgressText;
        [SerializeField, BoxGroup("Reset Panel")] private Button _resetButton;
        [SerializeField, BoxGroup("Reset Panel")] private TMP_Text _resetButtonText;
        [SerializeField, BoxGroup("Reset Panel")] private Image _characterImage;
        [SerializeField, BoxGroup("Reset Panel")] private Button _closeButton;

        [SerializeField, BoxGroup("Confirm Reset Panel")] private Image _overlayImage;
        [SerializeField, BoxGroup("Confirm Reset Panel")] private RectTransform _confirmResetPanel;
        [SerializeField, BoxGroup("Confirm Reset Panel")] private TMP_Text _titleText;
        [SerializeField, BoxGroup("Confirm Reset Panel")] private TMP_Text _rewardText;
        [SerializeField, BoxGroup("Confirm Reset Panel")] private Button _confirmResetButton;
        [SerializeField, BoxGroup("Confirm Reset Panel")] private Button _confirmResetCloseButton;
        [SerializeField, BoxGroup("Confirm Reset Panel")] private Image _entranceImage;

        [SerializeField, BoxGroup("On Reset Panel")] private RectTransform _onResetPanel;
        [SerializeField, BoxGroup("On Reset Panel")] private Image _fade;

        [SerializeField, BoxGroup("Tutorial")] private StoryText _storyText;

        /// <summary>
        /// Supplies the prestige controller, the currency view and the location manager. It is null
        /// until Setup runs.
        /// </summary>
        private PrestigeView _context;

        /// <summary>
        /// Guards Show and Hide so that repeated calls do not restart the animations or fire OnShow
        /// or OnHide twice.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Guards the confirmation panel in the same way. Prestige also clears it, so
        /// HideConfirmReset does nothing after a reset has started.
        /// </summary>
        private bool _isConfirmResetVisible;

        /// <summary>
        /// Holds the location index read in Setup. It can trail the manager's index after a reset,
        /// and ShowResetMapAnimation compares the two to detect that a new location was unlocked.
        /// </summary>
        private int _currentEntranceIndex;

        public StoryText StoryText => _storyText;
        public Button ConfirmResetButton => _confirmResetButton;

        public override event Action OnShow;
        public override event Action OnHide;

        /// <summary>
        /// Refreshes every text and the pointer from the current controller state. It is called on
        /// each Show so the panel reflects currency earned since the last time it was opened.
        /// </summary>
        private void SetResetValues()
        {
            _resetCurrencyText.text = "<sprite name=ResetCurrency>" + _context.PrestigeCurrencyView.CurrencyString;

            _resetProgressText.text = string.Format(I2.Loc.ScriptLocalization.Get("Reset.ProgressInfo"), BigNumbersHelper.FormatWithSuffix(_context.PrestigeModule.Controller.CurrentPrestigeCurrency));

            // A negative index falls back to entrance 0 so the pointer still has a position.
            if (_currentEntranceIndex < 0)
            {
                _currentEntrancePointer.position = _entrances[0].PointerPosition;
            }
            else
            {
                _currentEntrancePointer.position = _entrances[_currentEntranceIndex].PointerPosition;
            }

            // The reset button is enabled only when the controller allows a reset. Otherwise it
            // shows, in a smaller font, how much currency is still missing.
            if (_context.PrestigeModule.Controller.PrestigeAvailable)
            {
                _resetButton.Enabled = true;
                _resetButtonText.fontSize = 70f;
                _resetButtonText.text = I2.Loc.ScriptLocalization.Get("Reset.OpenNew");
            }
            else
            {
                _resetButton.Enabled = false;
                _resetButtonText.fontSize = 40f;

                // For example, a minimum of 1000 with 750 held gives 250, which is shown with a
                // magnitude suffix.
                var currencyLeft = _context.PrestigeModule.Controller.MinPrestigeCurrencyNeeded - _context.PrestigeModule.Controller.CurrentPrestigeCurrency;
                _resetButtonText.text = string.Format(I2.Loc.ScriptLocalization.Get("Reset.ResetCurrencyLeft"), BigNumbersHelper.FormatWithSuffix(currencyLeft));
            }
        }

        /// <summary>
        /// Stores the context, fills the bonus text, and gives each entrance its own array index so
        /// that entrance i matches location i in the manager.
        /// </summary>
        public void Setup(PrestigeView context)
        {
            _context = context;

            // The multiplier factor is shown as a whole percentage. For example, 0.05 becomes 5,
            // and the int cast drops any fraction.
            _bonusText.text = string.Format(I2.Loc.ScriptLocalization.Get("Reset.ResetCurrencyToMultiplier"), (int)(_context.PrestigeModule.Controller.PrestigeCurrencyMultiplierFactor * 100f));

            for (int i = 0; i < _entrances.Length; i++)
            {
                _entrances[i].Initialize(context, i);
            }

            _currentEntranceIndex = _context.PrestigeLocationsModule.Manager.CurrentLocationIndex;
        }

        public override bool Show()
        {
            return Show(false);
        }

        /// <summary>
        /// Tutorial mode hides the close, progress and reset controls, shows the story text, and
        /// skips the entry animation. The panel is then shown at full alpha and is interactable at
        /// once.
        /// </summary>
        public bool Show(bool tutorialMode)
        {
            if (tutorialMode)
            {
                // These tutorial changes are applied even when the panel is already visible, which
                // lets a caller switch an open panel into tutorial mode.
                _closeButton.gameObject.SetActive(false);
                _resetProgressPanel.gameObject.SetActive(false);
                _resetButton.gameObject.SetActive(false);
                _storyText.gameObject.SetActive(true);
            }

            if (!_isVisible)
            {
                _isVisible = true;

                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                SetResetValues();

                _resetPanel.gameObject.SetActive(true);

                if (!tutorialMode)
                {
                    // Each element is placed off-screen or scaled to zero before being activated,
                    // so the sequence below always starts from the same pose.
                    _resetPanel.alpha = 0f;
                    _resetProgressPanel.anchoredPosition = new Vector2(-1380, 30);
                    _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060);
                    _resetButton.RectTransform.anchoredPosition = new Vector2(180f, 155f);
                    _resetButton.RectTransform.localScale = Vector3.zero;
                    _closeButton.RectTransform.anchoredPosition = new Vector2(480f, 535f);
                    _closeButton.RectTransform.localScale = Vector3.zero;

                    _resetProgressPanel.gameObject.SetActive(true);
                    _characterImage.gameObject.SetActive(true);
                    _resetButton.gameObject.SetActive(true);
                    _closeButton.gameObject.SetActive(true);

                    // The steps run one after another. The panel fades in, then the progress panel
                    // and character slide in together, then the reset button pops in, then the
                    // close button. Input is enabled only when everything has finished.
                    DOTween.Sequence()
                        .Append(_resetPanel.DOFade(1f, 0.2f))
                        .Append(_resetProgressPanel.DOAnchorPos(new Vector2(0f, 95f), 0.3f).SetEase(Ease.OutBack))
                        .Join(_characterImage.rectTransform.DOAnchorPosY(-30f, 0.3f).SetEase(Ease.OutBack))
                        .Append(_resetButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack))
                        .Append(_closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack))
                        .OnComplete(() => _resetPanel.interactable = true);
                }
                else
                {
                    _resetPanel.alpha = 1f;
                    _resetPanel.interactable = true;
                }

                if (OnShow != null)
                {
                    OnShow();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Notifies the context before the exit animation and again after it. Input is disabled
        /// first so no button can be pressed while its element is moving away.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;

                _context.HideStart();

                Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

                _resetPanel.interactable = false;

                // The character, progress panel and buttons leave together, and then the whole
                // panel fades out. Objects are deactivated only after the fade, so they stay
                // visible while they animate.
                DOTween.Sequence()
                    .Append(_characterImage.rectTransform.DOAnchorPosY(-1060f, 0.3f))
                    .Join(_resetProgressPanel.DOAnchorPos(new Vector2(1380f, 160f), 0.2f))
                    .Join(_resetButton.RectTransform.DOAnchorPos(new Vector2(1560f, 220f), 0.2f))
                    .Join(_closeButton.RectTransform.DOAnchorPos(new Vector2(1860f, 600f), 0.2f))
                    .Append(_resetPanel.DOFade(0f, 0.2f))
                    .OnComplete(() =>
                    {
                        _resetPanel.gameObject.SetActive(false);
                        _characterImage.gameObject.SetActive(false);
                        _resetProgressPanel.gameObject.SetActive(false);
                        _resetButton.gameObject.SetActive(false);
                        _closeButton.gameObject.SetActive(false);

                        _context.HideEnd();

                        if (OnHide != null)
                        {
                            OnHide();
                        }
                    });
            }
        }

        /// <summary>
        /// Only plays the warning sound. It changes no state.
        /// </summary>
        public void ConfirmResetWarning()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
        }

        /// <summary>
        /// Decides whether this reset will also move the player to the next location, then fills
        /// the title and reward texts for that case. The texts are refreshed on every call, but the
        /// animation plays only when the panel is not already shown.
        /// </summary>
        public void ShowConfirmReset()
        {
            var nextLocationIndex = _context.PrestigeLocationsModule.Manager.CurrentLocationIndex + 1;
            // A location change happens when a later location exists and one more star completes
            // the current one. For example, with PrestigesToComplete 3 and 2 stars, 2+1 equals 3,
            // so the result is true.
            var changeLocation = nextLocationIndex < _context.PrestigeLocationsModule.Manager.Locations.Length &&
                                 _context.PrestigeLocationsModule.Manager.CurrentLocationStars + 1 == _context.PrestigeLocationsModule.Manager.CurrentLocation.PrestigesToComplete;

            if (changeLocation)
            {
                _entranceImage.rectTransform.anchoredPosition = new Vector2(0f, 150f);
                _entranceImage.sprite = _context.PrestigeLocationsModule.Manager.Locations[nextLocationIndex].EntranceSprite;

                _titleText.text = I2.Loc.ScriptLocalization.Get("Reset.Confirm.ChangeLocationTitle");
                _rewardText.text = string.Format(I2.Loc.ScriptLocalization.Get("Reset.Confirm.ChangeLocationReward"), 
                    BigNumbersHelper.FormatWithSuffix(_context.PrestigeModule.Controller.CurrentPrestigeCurrency), 
                    BigNumbersHelper.FormatWithSuffix((_context.PrestigeModule.Controller.CurrentPrestigeMultiplier * _context.PrestigeModule.Controller.PrestigeCurrencyMultiplierFactor) * 100));
            }
            else
            {
                _titleText.text = I2.Loc.ScriptLocalization.Get("Reset.Confirm.Title");
                _rewardText.text = string.Format(I2.Loc.ScriptLocalization.Get("Reset.Confirm.Reward"), 
                    BigNumbersHelper.FormatWithSuffix(_context.PrestigeModule.Controller.CurrentPrestigeCurrency), 
                    BigNumbersHelper.FormatWithSuffix((_context.PrestigeModule.Controller.CurrentPrestigeMultiplier * _context.PrestigeModule.Controller.PrestigeCurrencyMultiplierFactor) * 100));
            }

            if (!_isConfirmResetVisible)
            {
                _isConfirmResetVisible = true;

                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                // Like Show, this puts the confirmation controls in their start pose before the
                // sequence runs.
                _confirmResetPanel.anchoredPosition = new Vector2(-1380, 30);

                _confirmResetButton.RectTransform.anchoredPosition = new Vector2(180f, 155f);
                _confirmResetButton.RectTransform.localScale = Vector3.zero;
                _confirmResetCloseButton.RectTransform.anchoredPosition = new Vector2(480f, 1220f);
                _confirmResetCloseButton.RectTransform.localScale = Vector3.zero;

                // The main controls slide off to the right first. The callback then swaps which
                // objects are active, and after that the overlay darkens to 0.8 alpha while the
                // confirmation panel slides in.
                var sequence = DOTween.Sequence()
                    .Append(_resetProgressPanel.DOAnchorPos(new Vector2(1380f, 160f), 0.2f))
                    .Join(_resetButton.RectTransform.DOAnchorPos(new Vector2(1560f, 220f), 0.2f))
                    .Join(_closeButton.RectTransform.DOAnchorPos(new Vector2(1860f, 600f), 0.2f))
                    .AppendCallback(() =>
                    {
                        _resetProgressPanel.gameObject.SetActive(false);

                        _resetButton.gameObject.SetActive(false);
                        _closeButton.gameObject.SetActive(false);

                        _overlayImage.gameObject.SetActive(true);
                        _confirmResetPanel.gameObject.SetActive(true);
                        _confirmResetButton.gameObject.SetActive(true);
                        _confirmResetCloseButton.gameObject.SetActive(true);
                    })
                    .Append(_overlayImage.DOFade(0.8f, 0.2f))
                    .Join(_confirmResetPanel.DOAnchorPos(new Vector2(0f, 95f), 0.3f).SetEase(Ease.OutBack));

                if (changeLocation)
                {
                    // For a location change, the next location's entrance sprite rises to y 1090
                    // while it shakes along X. At 50 yoyo loops of 0.01 seconds, the shake lasts
                    // about 0.5 seconds.
                    sequence.AppendCallback(() =>
                            {
                                _entranceImage.rectTransform.anchoredPosition = new Vector2(0f, 150f);
                                _entranceImage.gameObject.SetActive(true);
                            })
                        .Append(_entranceImage.rectTransform.DOAnchorPosY(1090f, 0.3f))
                        .Join(_entranceImage.rectTransform.DOAnchorPosX(30f, 0.01f).SetEase(Ease.InOutSine).SetLoops(50, LoopType.Yoyo));
                }

                // The confirm and close buttons pop in last, after any entrance animation has
                // finished.
                sequence.Append(
                        _confirmResetButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack))
                    .Append(
                        _confirmResetCloseButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack));
            }
        }

        /// <summary>
        /// Reverses ShowConfirmReset. The main controls are put back in their start pose, the
        /// confirmation elements slide out, and the main panel comes back with the same pop-in
        /// order that Show uses.
        /// </summary>
        public void HideConfirmReset()
        {
            if (_isConfirmResetVisible)
            {
                _isConfirmResetVisible = false;

                Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

                _resetProgressPanel.anchoredPosition = new Vector2(-1380, 30);
                _resetButton.RectTransform.anchoredPosition = new Vector2(180f, 155f);
                _resetButton.RectTransform.localScale = Vector3.zero;
                _closeButton.RectTransform.anchoredPosition = new Vector2(480f, 535f);
                _closeButton.RectTransform.localScale = Vector3.zero;

                // Repeats the location-change test from ShowConfirmReset so the entrance image
                // slides out only when it was shown.
                var nextLocationIndex = _context.PrestigeLocationsModule.Manager.CurrentLocationIndex + 1;
                var changeLocation = nextLocationIndex < _context.PrestigeLocationsModule.Manager.Locations.Length &&
                                     _context.PrestigeLocationsModule.Manager.CurrentLocationStars + 1 == _context.PrestigeLocationsModule.Manager.CurrentLocation.PrestigesToComplete;

                var sequence = DOTween.Sequence()
                    .Append(_confirmResetPanel.DOAnchorPos(new Vector2(1380f, 160f), 0.2f))
                    .Join(_confirmResetButton.RectTransform.DOAnchorPos(new Vector2(1560f, 220f), 0.2f))
                    .Join(_confirmResetCloseButton.RectTransform.DOAnchorPos(new Vector2(1860f, 1285f), 0.2f));

                if (changeLocation)
                {
                    sequence.Join(_entranceImage.rectTransform.DOAnchorPos(new Vector2(1380f, 1155), 0.2f));
                }

                sequence.AppendCallback(() =>
                    {
                        _confirmResetPanel.gameObject.SetActive(false);
                        _confirmResetButton.gameObject.SetActive(false);
                        _confirmResetCloseButton.gameObject.SetActive(false);
                        // The entrance image is deactivated in every case, and that is harmless
                        // when it was never shown.
                        _entranceImage.gameObject.SetActive(false);

                        _resetProgressPanel.gameObject.SetActive(true);
                        _resetButton.gameObject.SetActive(true);
                        _closeButton.gameObject.SetActive(true);
                    })
                    .Append(_overlayImage.DOFade(0f, 0.2f))
                    .Join(_resetProgressPanel.DOAnchorPos(new Vector2(0f, 95f), 0.3f).SetEase(Ease.OutBack))
                    .Append(_resetButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack))
                    .Append(_closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack))
                    .OnComplete(() =>
                    {
                        // The overlay is deactivated only after its fade to zero alpha has
                        // finished.
                        _overlayImage.gameObject.SetActive(false);
                    });
            }
        }

        /// <summary>
        /// Disables the confirm button so the reset cannot be triggered twice, then calls the
        /// controller's Prestige before reading any location state. Everything after that call
        /// therefore sees the state after the reset.
        /// </summary>
        public void Prestige()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

            _confirmResetButton.Enabled = false;
            _context.PrestigeModule.Controller.Prestige();

            _onResetPanel.anchoredPosition = new Vector2(-1380, 30);

            var sequence = DOTween.Sequence();

            if (_isConfirmResetVisible)
            {
                _isConfirmResetVisible = false;

                // Because the reset has already run, this tests for zero stars at the current
                // index rather than the +1 test used before the reset.
                var changeLocation = _context.PrestigeLocationsModule.Manager.CurrentLocationIndex < _context.PrestigeLocationsModule.Manager.Locations.Length &&
                                     _context.PrestigeLocationsModule.Manager.CurrentLocationStars == 0;

                sequence.Append(_confirmResetPanel.DOAnchorPos(new Vector2(1380f, 160f), 0.2f))
                .Join(_confirmResetButton.RectTransform.DOAnchorPos(new Vector2(1560f, 220f), 0.2f))
                .Join(_confirmResetCloseButton.RectTransform.DOAnchorPos(new Vector2(1860f, 1285f), 0.2f));

                if (changeLocation)
                {
                    sequence.Join(_entranceImage.rectTransform.DOAnchorPos(new Vector2(1380f, 1155), 0.2f));
                }

                // The confirmation elements are deactivated and the on-reset panel is activated
                // before the overlay fades out.
                sequence.AppendCallback(() =>
                    {
                        _confirmResetPanel.gameObject.SetActive(false);
                        _confirmResetButton.gameObject.SetActive(false);
                        _confirmResetCloseButton.gameObject.SetActive(false);
                        _entranceImage.gameObject.SetActive(false);

                        _onResetPanel.gameObject.SetActive(true);
                    })
                    .Append(_overlayImage.DOFade(0f, 0.2f));
            }
            else
            {
                // When the confirmation panel is not open, only the confirm button is scaled away.
                // That tween runs on its own, outside the sequence.
                _confirmResetButton.RectTransform.DOScale(0f, 0.2f).SetEase(Ease.OutBack);
            }

            // In the confirmation branch, Join runs the on-reset panel slide alongside the overlay
            // fade. Otherwise the slide is the sequence's only step.
            sequence.Join(_onResetPanel.DOAnchorPos(new Vector2(0f, 95f), 0.3f).SetEase(Ease.OutBack))
                .OnComplete(() =>
                {
                    _overlayImage.gameObject.SetActive(false);

                    // After the map animation, a one-second fade to black runs, and then the game
                    // scene is loaded. This is the last step of the reset flow.
                    ShowResetMapAnimation(() =>
                    {
                        _fade.gameObject.SetActive(true);
                        _fade.DOFade(1f, 1f).OnComplete(() =>
                            {
                                GlobalSingleton<ScenesManager>.Instance.LoadScene(ScenesManager.Scene.GameScene);
                            });
                    });
                });
        }

        /// <summary>
        /// Runs the post-reset map steps as nested callbacks, each starting only when the previous
        /// one finishes. If the manager's location index still equals the stored one, only the
        /// currency count-up and the progress step play.
        /// </summary>
        private void ShowResetMapAnimation(Action onComplete)
        {
            SetCurrentClients(() =>
            {
                SetCurrentLocationResetProgress(() =>
                {
                    if (_currentEntranceIndex == _context.PrestigeLocationsModule.Manager.CurrentLocationIndex)
                    {
                        onComplete();
                    }
                    else
                    {
                        // The stored index is updated before the unlock steps, so all of them act
                        // on the newly reached entrance.
                        _currentEntranceIndex = _context.PrestigeLocationsModule.Manager.CurrentLocationIndex;

                        SetUnlockEntrance(() =>
                        {
                            MovePointerToCurrentLocation(() =>
                            {
                                ShowCurrentEntranceUnlockPanel(() =>
                                {
                                    SetNextEntrance(onComplete);
                                });
                            });
                        });
                    }
                });
            });
        }

        /// <summary>
        /// Counts the currency text up from the pre-reset amount to the current value, one step per
        /// MEC frame. The pre-reset amount is the current value minus LastPrestigeCurrency. When
        /// LastPrestigeCurrency is not positive, it skips straight to the callback.
        /// </summary>
        private IEnumerator<float> DoSetCurrentClients(Action onComplete)
        {
            var resetCurrency = _context.PrestigeModule.PrestigeCurrency.Value - _context.PrestigeModule.Controller.LastPrestigeCurrency;
            if (_context.PrestigeModule.Controller.LastPrestigeCurrency > 0)
            {
                // The count-up takes LastPrestigeCurrency/15 seconds, capped at 2. For example, a
                // gain of 15 takes 1 second at 15 per second, and a gain of 300 takes 2 seconds at
                // 150 per second.
                var duration = Mathf.Min((float)_context.PrestigeModule.Controller.LastPrestigeCurrency / 15f, 2f);
                var currencyPerSecond = (float) _context.PrestigeModule.Controller.LastPrestigeCurrency / duration;
                while (resetCurrency < _context.PrestigeModule.PrestigeCurrency.Value)
                {
                    // The Min clamp stops the last frame from overshooting the target, which also
                    // ends the loop.
                    resetCurrency = Math.Min(_context.PrestigeModule.PrestigeCurrency.Value, resetCurrency + currencyPerSecond * Time.deltaTime);
                    _resetCurrencyText.text = string.Format("<sprite name=ResetCurrency> {0}", BigNumbersHelper.FormatWithSuffix(resetCurrency));
                    yield return 0f;
                }
            }

            onComplete();
        }

        private void SetCurrentClients(Action onComplete)
        {
            Timing.RunCoroutine(DoSetCurrentClients(onComplete));
        }

        /// <summary>
        /// The stored index has not yet been updated at this point, so progress plays on the
        /// entrance that was current before the reset. It is skipped when the prestige count is
        /// zero.
        /// </summary>
        private void SetCurrentLocationResetProgress(Action onComplete)
        {
            if (_context.PrestigeModule.Controller.PrestigesCount > 0)
            {
                _entrances[_currentEntranceIndex].SetResetProgress(onComplete);
            }
            else
            {
                onComplete();
            }
        }

        public void SetUnlockEntrance(Action onComplete)
        {
            _entrances[_currentEntranceIndex].SetUnlockEntrance(onComplete);
        }

        /// <summary>
        /// Stops the pointer's cyclic motion and settles it to y 47 before moving it. The cyclic
        /// motion restarts only once the pointer has arrived, and then the next step runs.
        /// </summary>
        private void MovePointerToCurrentLocation(Action onComplete)
        {
            _pointerCyclicMove.Stop();
            _pointerCyclicMove.RectTransform.DOAnchorPosY(47f, 0.1f);

            var destination = _entrances[_currentEntranceIndex].PointerPosition;
            _currentEntrancePointer.DOMove(destination, 0.2f).SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    _pointerCyclicMove.Play();
                    onComplete();
                });
        }

        public void ShowCurrentEntranceUnlockPanel(Action onComplete)
        {
            _entrances[_currentEntranceIndex].ShowUnlockPanel(onComplete);
        }

        /// <summary>
        /// Calls SetNextEntrance on the current entrance only when a later entrance exists in the
        /// array. For the last entrance, it calls the callback directly.
        /// </summary>
        public void SetNextEntrance(Action onComplete)
        {
            var nextIndex = _currentEntranceIndex + 1;
            if (nextIndex < _entrances.Length)
            {
                _entrances[_currentEntranceIndex].SetNextEntrance(onComplete);
            }
            else
            {
                onComplete();
            }
        }
    }
}
