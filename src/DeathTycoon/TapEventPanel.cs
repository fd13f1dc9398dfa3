/*
 * Shared base for the in-event tap screen. Show binds a TapEvent, fills the name, record, timer
 * and tap counter, and subscribes to the controller's time-left ticks and the static
 * TapEvent.OnEventEnd before enabling taps. Each Tap asks the event for its value, refreshes the
 * texts and timer, and plays throttled touch effects that subclasses extend. When the event ends,
 * tapping stops, the tap effect slides away, and Hide scales the panel out.
 */
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Base class for tap event panels.
    /// </summary>
    public abstract class TapEventPanel : BetterBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private Image _overlayImage = null;

        [SerializeField]
        private RectTransform _tapEventPanel = null;
        [SerializeField]
        private TMP_Text _nameText = null;
        [SerializeField]
        private TMP_Text _recordText = null;
        [SerializeField]
        private Slider _timeLeftSlider = null;
        [SerializeField]
        private TMP_Text _timeLeftText = null;

        [Space]
        [SerializeField]
        private TMP_Text _tapsCounterText = null;

        [Space]
        [SerializeField]
        private RectTransform _tapPanel;

        [Space]
        [SerializeField]
        private EventTapEffect _eventTapEffect;

        #endregion

        #region Properties
        public event System.Action OnShow;
        public event System.Action OnHide;

        #endregion

        #region Fields
        protected TapEvent _tapEvent = null;
        /// <summary>
        /// True only between Show and the event's end; Tap does nothing otherwise.
        /// </summary>
        protected bool _canTap = false;
        /// <summary>
        /// Time.time of the last spawned tap effect, used to space effects more than 0.1 s apart.
        /// </summary>
        protected float _lastTapTime = 0f;

        /// <summary>
        /// Custom numeric format. \0 is an escaped literal 0, so ToString leaves {0} and {1} for
        /// the later string.Format with 150 and 90. For 25.5 the result is
        /// 25&lt;size=150&gt;.&lt;mspace=90&gt;5&lt;/mspace&gt;&lt;/size&gt;, with one decimal
        /// digit and the culture's decimal separator.
        /// </summary>
        private string _specifier = @"0<size={\0}>.<mspace={1}>0</mspace></size>";

        #endregion

        #region Methods
        private void OnDestroy()
        {
            if (FindObjectOfType<TapEventsController>() != null)
                FindObjectOfType<TapEventsController>().OnTimeLeftChange -= TapEventsController_OnTimeLeftChange;

            // TapEvent.OnEventEnd is static, so this removal keeps it from calling into a
            // destroyed panel.
            TapEvent.OnEventEnd -= TapsEventsController_OnEventEnd;
        }

        protected virtual void SetTapEventValues()
        {
            _timeLeftSlider.maxValue = _tapEvent.Model.EventDuration;
            _timeLeftSlider.value = _timeLeftSlider.maxValue;

            string specifier = _tapEvent.Model.EventDuration.ToString(_specifier);
            _timeLeftText.text = string.Format(specifier, 150, 90);

            _tapsCounterText.text = string.Format(ScriptLocalization.Get("TapEvents.Taps"), _tapEvent.TapsCounter);
        }

        protected virtual void ClearTapEventValues()
        {
            _tapsCounterText.text = string.Empty;

            // Skipped when no ObjectPoolsManager instance exists or its tap-effects pool is unset.
            if (ObjectPoolsManager.HasInstance  &&  ObjectPoolsManager.Instance.TapEffectsPool != null)
                ObjectPoolsManager.Instance.TapEffectsPool.Clear();
        }

        protected virtual void TapEffects(double tapValue)
        {
            // Particle Systems
            if (Input.touches.Length > 0 && Time.time - _lastTapTime > 0.1f)
            {
                // Effects need an active touch and more than 0.1 s since the last effect, so
                // mouse-only input spawns none. The newest touch's screen point is converted to
                // world space with z zeroed.
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.touches[Input.touches.Length - 1].position);
                pos.z = 0f;

                ObjectPoolsManager.Instance.TapEffectsPool.Activate(_tapPanel, pos);

                _eventTapEffect.Play(pos);

                _lastTapTime = Time.time;
            }
        }

        private void SetTimeLeft()
        {
            string specifier = FindObjectOfType<TapEventsController>().TimeLeft.ToString(_specifier);
            _timeLeftText.text = string.Format(specifier, 150, 90);

            _timeLeftSlider.value = FindObjectOfType<TapEventsController>().TimeLeft;
        }

        private void TapEventsController_OnTimeLeftChange()
        {
            SetTimeLeft();
        }

        private void TapEventsController_OnTap(double tapValue)
        {
            SetTapEventValues();
            TapEffects(tapValue);
        }

        private void TapsEventsController_OnEventEnd(TapEvent tapEvent)
        {
            // Unsubscribes first so the end sequence runs once and timer updates stop.
            FindObjectOfType<TapEventsController>().OnTimeLeftChange -= TapEventsController_OnTimeLeftChange;
            TapEvent.OnEventEnd -= TapsEventsController_OnEventEnd;

            GameAudioController.Instance.PlayTapEventEndSound();
            GameAudioController.Instance.StopMusic();

            _canTap = false;

            _timeLeftText.text = ScriptLocalization.Get("TapEvents.TimeOver");

            // The anchor is captured so the effect can be put back after sliding out, ready for
            // the next Show.
            Vector2 effectAnchor = _eventTapEffect.RectTransform.anchoredPosition;

            // The sequence is a 0.6 s pause, a 1.5 s slide up by the effect's own height, then 0.3
            // s more before Hide, about 2.4 s in all.
            Timing.CallDelayed(0.6f, () =>
            {
                _eventTapEffect.RectTransform.DOAnchorPosY(effectAnchor.y + _eventTapEffect.RectTransform.sizeDelta.y, 1.5f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    _eventTapEffect.gameObject.SetActive(false);
                    _eventTapEffect.RectTransform.anchoredPosition = effectAnchor;

                    Timing.CallDelayed(0.3f, () =>
                        {
                            Hide();
                        }, gameObject);
                });
            }, gameObject);


        }

        public virtual void Tap()
        {
            if (_canTap)
            {
                // TapEvent.Tap returns this tap's value, which TapEffects passes on to subclasses.
                double tapValue = _tapEvent.Tap();

                SetTapEventValues();
                SetTimeLeft();
                TapEffects(tapValue);
            }
        }

        public void Show(TapEvent tapEvent)
        {
            _tapEvent = tapEvent;

            _nameText.text = _tapEvent.Model.Name;
            _recordText.text = string.Format(ScriptLocalization.Get("TapEvents.Record"), _tapEvent.Model.Record);

            SetTapEventValues();

            // Reset because Hide leaves the panel at scale 0.
            _tapEventPanel.localScale = Vector3.one;

            _eventTapEffect.gameObject.SetActive(true);
            _tapEventPanel.gameObject.SetActive(true);

            if (OnShow != null) OnShow();

            // Init pool
            ObjectPoolsManager.Instance.TapEffectsPool.Initialize();

            // These subscriptions are removed in the end handler and in OnDestroy. _canTap is set
            // only after they are attached.
            FindObjectOfType<TapEventsController>().OnTimeLeftChange += TapEventsController_OnTimeLeftChange;
            TapEvent.OnEventEnd += TapsEventsController_OnEventEnd;

            _canTap = true;

            GameAudioController.Instance.PlayTapEventStartSound();
            GameAudioController.Instance.PlayTapEventMusic();
        }

        public void Hide()
        {
            _tapEventPanel.DOScale(0f, 0.3f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                _tapEventPanel.gameObject.SetActive(false);

                ClearTapEventValues();

                if (OnHide != null) OnHide();
            });

            // TapEventsView is told at once, without waiting for the 0.3 s scale-out.
            FindObjectOfType<TapEventsView>().TapEventHide();
        }
        #endregion
    }
}
