/*
 * Confirmation dialog shown before a tap event starts. Show(TapEvent) fills the title, tap value
 * and duration texts, then slides the panel and character in over a darkening overlay. Confirm and
 * Hide both go through Close, which slides everything out. When the character tween ends, Close
 * clears the texts and hands control to TapEventsView, either to start the event or to drop it.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventConfirmStartPanel : ScreenBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private Image _overlayImage = null;
        [SerializeField]
        private EventTrigger _hideTrigger = null;

        [Space]
        [SerializeField]
        private Image _characterImage = null;

        [Space]
        [SerializeField]
        private RectTransform _tapEventConfirmPanel = null;
        [SerializeField]
        private TMP_Text _titleText = null;
        [SerializeField]
        private TMP_Text _tapValueText = null;
        [SerializeField]
        private TMP_Text _durationText = null;

        [Space]
        [SerializeField]
        private Button _confirmButton = null;

        #endregion

        #region Properties
        public override event System.Action OnShow;
        public override event System.Action OnHide;

        #endregion

        #region Fields
        /// <summary>
        /// Guards Show and Close so that a repeated call in the same state does nothing. This keeps
        /// the ViewManager add and remove calls paired.
        /// </summary>
        private bool _isVisible = false;
        protected TapEvent _tapEvent = null;

        #endregion

        #region Methods
        private void SetTapEventValues()
        {
            _titleText.text = string.Format("<size=70><color=#F7DA00FF>{0}</color></size><br>{1}", _tapEvent.Model.Name, _tapEvent.Model.Description);
            _tapValueText.text = _tapEvent.TapValueDescription;
            // The localized TapEvent.Duration entry is used as a format string with EventDuration
            // as {0}; a higher placeholder in it would throw FormatException.
            _durationText.text = string.Format(ScriptLocalization.Get("TapEvent.Duration"), _tapEvent.Model.EventDuration);
        }

        private void ClearTapEventValues()
        {
            _titleText.text = string.Empty;
            _tapValueText.text = string.Empty;
            _durationText.text = string.Empty;
        }

        private void Close(bool confirm)
        {
            if (_isVisible)
            {
                _isVisible = false;

                ViewManager.Remove(this);
                // Turned off before the exit tweens start, mirroring Show, where it is enabled
                // only after the entry tweens finish.
                _hideTrigger.gameObject.SetActive(false);

                if (confirm)
                    GameAudioController.Instance.PlayCloseButtonSound();

                if (confirm)
                {
                    GameAudioController.Instance.StopMusic();
                }

                if (!confirm)
                {
                    // Only a cancel fades the overlay out. On confirm it stays active at its shown
                    // opacity.
                    _overlayImage.DOFade(0f, 0.2f).OnComplete(() =>
                    {
                        _overlayImage.gameObject.SetActive(false);
                    });
                }

                _confirmButton.RectTransform.DOAnchorPos(new Vector2(1570f, 390f), 0.2f).OnComplete(() =>
                {
                    _confirmButton.gameObject.SetActive(false);
                });

                // Character
                _tapEventConfirmPanel.DOAnchorPos(new Vector2(1380f, 330f), 0.2f).OnComplete(() =>
                {
                    _tapEventConfirmPanel.gameObject.SetActive(false);
                });

                // The character tween is the longest (0.3 s against 0.2 s), so its callback does
                // the hand-off and raises OnHide after the other elements have left.
                _characterImage.rectTransform.DOAnchorPosY(-1230f, 0.3f).OnComplete(() =>
                {
                    _characterImage.gameObject.SetActive(false);

                    if (confirm)
                    {
                        ClearTapEventValues();
                        FindObjectOfType<TapEventsView>().ConfirmTapEvent();
                    }
                    else
                    {
                        ClearTapEventValues();
                        FindObjectOfType<TapEventsView>().TapEventHide();
                    }

                    if (OnHide != null) OnHide();
                });
            }
        }

        protected void Setup(TapEvent tapEvent)
        {
            _tapEvent = tapEvent;

            SetTapEventValues();
        }

        /// <summary>
        /// Must precede Show. Show reads _tapEvent.Model.CharacterSprite, so calling the
        /// parameterless Show while _tapEvent is still null throws a NullReferenceException.
        /// </summary>
        public void Show(TapEvent tapEvent)
        {
            Setup(tapEvent);

            Show();
        }

        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;

                ViewManager.Add(this);

                // Overlay
                _overlayImage.color = new Color(0f, 0f, 0f, 0f);

                // Character Panel
                _tapEventConfirmPanel.anchoredPosition = new Vector2(-1380f, 200f);

                // Character
                _characterImage.sprite = _tapEvent.Model.CharacterSprite;
                // Only Y is reset, to -1230 below the view, so the X set in the scene is kept. The
                // entry tween then raises it to -30.
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1230f);

                // Confirm Button
                _confirmButton.RectTransform.anchoredPosition = new Vector2(190f, 325f);
                // Starts at zero scale. It pops to full size only once the character tween
                // completes.
                _confirmButton.RectTransform.localScale = Vector3.zero;

                _overlayImage.gameObject.SetActive(true);
                _tapEventConfirmPanel.gameObject.SetActive(true);
                _characterImage.gameObject.SetActive(true);

                _overlayImage.DOFade(0.8f, 0.2f);

                _tapEventConfirmPanel.DOAnchorPos(new Vector2(0f, 265f), 0.3f).SetEase(Ease.OutBack);
                _characterImage.rectTransform.DOAnchorPosY(-30f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _confirmButton.gameObject.SetActive(true);
                    _confirmButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);

                    _hideTrigger.gameObject.SetActive(true);
                });

                // OnShow fires at once, before the entry tweens finish.
                if (OnShow != null) OnShow();
                return true;
            }
            return false;
        }

        public override void Hide()
        {
            // A cancel is ignored while TapEventsView reports CloseEnabled as false. Confirm has
            // no such check.
            if (FindObjectOfType<TapEventsView>().CloseEnabled)
                Close(false);
        }

        public void Confirm()
        {
            Close(true);
        }

        #endregion

    }
}
