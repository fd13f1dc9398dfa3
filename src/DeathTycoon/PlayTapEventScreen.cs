/*
 * Base screen for the timed tapping phase of a tap event; subclasses add the reward display and
 * per-tap currency text. Show(TapEvent) fills the name, record, timer and tap counter, then
 * enables tapping and subscribes to time-left changes and the static TapEvent end event. Each Tap
 * asks the event for the tap's value and refreshes the texts and effects. When the event ends,
 * tapping stops, the tap effect slides away and Hide runs. Hide hands off to the end-of-event flow
 * through TapEventsView and lets the owning view destroy the screen.
 */
using com.RalleVel.GameFramework;
using DG.Tweening;
using I2.Loc;
using MEC;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public abstract class PlayTapEventScreen : ScreenBehaviour
    {
        [SerializeField]
        private RectTransform _tapEventPanel;

        [SerializeField]
        private TMP_Text _nameText;
        [SerializeField]
        private TMP_Text _recordText;

        [SerializeField]
        private Slider _timeLeftSlider;
        [SerializeField]
        private TMP_Text _timeLeftText;

        [SerializeField]
        private TMP_Text _tapsCounterText;

        [SerializeField]
        private RectTransform _tapPanel;

        [SerializeField]
        private EventTapEffect _eventTapEffect;

        /// <summary>
        /// Owning view set by Setup(PlayTapEventView); supplies the tap-events module and the hide
        /// hooks.
        /// </summary>
        private PlayTapEventView _context;

        public override event Action OnShow;
        public override event Action OnHide;
        private bool _isVisible;

        protected TapEvent _tapEvent;
        /// <summary>
        /// True from Show until the event ends; Tap ignores input while it is false.
        /// </summary>
        protected bool _canTap;
        /// <summary>
        /// Time of the last tap-effect spawn, used to throttle effects to one per 0.1 s.
        /// </summary>
        protected float _lastTapTime;

        /// <summary>
        /// Custom numeric format: the two unescaped 0s are digit placeholders around the decimal
        /// point, \\0 emits a literal 0 so the braces read {0}, and the rest is copied as is. For
        /// 12.36, ToString gives
        /// 12&lt;size={0}&gt;.&lt;mspace={1}&gt;4&lt;/mspace&gt;&lt;/size&gt;, and string.Format
        /// then puts 150 and 90 into the tags.
        /// </summary>
        string _specifier = "0<size={\\0}>.<mspace={1}>0</mspace></size>";

        /// <summary>
        /// TapEvent.OnEventEnd is static, so it must be detached here even if the event never
        /// ended, or the destroyed screen would stay subscribed.
        /// </summary>
        private void OnDestroy()
        {
            if (_context.TapEventsModule != null)
            {
                _context.TapEventsModule.Controller.OnTimeLeftChange -= TapEventsController_OnTimeLeftChange;
            }
            TapEvent.OnEventEnd -= TapsEventsController_OnEventEnd;
        }

        private void Setup(TapEvent tapEvent)
        {
            _tapEvent = tapEvent;
            _nameText.text = _tapEvent.Model.Name;
            _recordText.text = string.Format(ScriptLocalization.Get("TapEvents.Record"), _tapEvent.Model.Record);
            SetTapEventValues();
        }

        /// <summary>
        /// Resets the slider and timer text to the full duration on every refresh. The live time
        /// left is written afterwards by SetTimeLeft, which is why Tap calls it right after this.
        /// </summary>
        protected virtual void SetTapEventValues()
        {
            _timeLeftSlider.maxValue = _tapEvent.Model.EventDuration;
            _timeLeftSlider.value = _timeLeftSlider.maxValue;
            string descriptionText = _tapEvent.Model.EventDuration.ToString(_specifier);
            _timeLeftText.text = string.Format(descriptionText, 150, 90);
            _tapsCounterText.text = string.Format(ScriptLocalization.Get("TapEvents.Taps"), _tapEvent.TapsCounter);
        }

        protected virtual void ClearTapEventValues()
        {
            _tapsCounterText.text = string.Empty;

            // Skips the pool clear when there is no pool manager instance or no pool.
            if (Singleton<ObjectPoolsManager>.HasInstance && Singleton<ObjectPoolsManager>.Instance.TapEffectsPool != null)
            {
                Singleton<ObjectPoolsManager>.Instance.TapEffectsPool.Clear();
            }
        }

        protected virtual void TapEffects(double tapValue)
        {
            // Needs at least one active touch and more than 0.1 s since the last spawn. Taps at
            // 1.00 s and 1.05 s spawn one effect; a tap at 1.15 s spawns another. The newest touch
            // gives the position, projected through the main camera with z forced to 0.
            if (Input.touches.Length > 0 && Time.time - _lastTapTime > 0.1f)
            {
                Vector3 spawnPosition = Camera.main.ScreenToWorldPoint(Input.touches[Input.touches.Length - 1].position);
                spawnPosition.z = 0;
                Singleton<ObjectPoolsManager>.Instance.TapEffectsPool.Activate(_tapPanel, spawnPosition);
                _eventTapEffect.Play(spawnPosition);

                _lastTapTime = Time.time;
            }
        }

        private void SetTimeLeft()
        {
            string descriptionText = _context.TapEventsModule.Controller.TimeLeft.ToString(_specifier);
            _timeLeftText.text = string.Format(descriptionText, 150, 90);
            _timeLeftSlider.value = _context.TapEventsModule.Controller.TimeLeft;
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

        /// <summary>
        /// Detaches both subscriptions first so the end sequence runs once per event, then plays
        /// the end sound, stops music and blocks tapping.
        /// </summary>
        private void TapsEventsController_OnEventEnd(TapEvent tapEvent)
        {
            _context.TapEventsModule.Controller.OnTimeLeftChange -= TapEventsController_OnTimeLeftChange;
            TapEvent.OnEventEnd -= TapsEventsController_OnEventEnd;
            Singleton<GameAudioController>.Instance.PlayTapEventEndSound();
            Singleton<GameAudioController>.Instance.StopMusic();
            _canTap = false;
            _timeLeftText.text = ScriptLocalization.Get("TapEvents.TimeOver");

            Vector2 originalPos = _eventTapEffect.RectTransform.anchoredPosition;
            // After 0.6 s the tap effect slides up by its own height over 1.5 s, is hidden and put
            // back at its original position, and Hide follows 0.3 s later. Both delays are bound
            // to this GameObject, so they stop if it is destroyed.
            Timing.CallDelayed(0.6f, delegate
            {
                _eventTapEffect.RectTransform.DOAnchorPosY(originalPos.y + _eventTapEffect.RectTransform.sizeDelta.y, 1.5f).SetEase(Ease.InQuad).OnComplete(delegate
                {
                    _eventTapEffect.gameObject.SetActive(false);
                    _eventTapEffect.RectTransform.anchoredPosition = originalPos;
                    Timing.CallDelayed(0.3f, Hide, this.gameObject);
                });
            }, gameObject);
        }

        public void Setup(PlayTapEventView context)
        {
            _context = context;
        }

        /// <summary>
        /// The value returned by the event drives the effects. Texts are refreshed before
        /// SetTimeLeft so the slider ends up showing time left rather than the full duration.
        /// </summary>
        public virtual void Tap()
        {
            if (_canTap)
            {
                double tapValue = _tapEvent.Tap();
                SetTapEventValues();
                SetTimeLeft();
                TapEffects(tapValue);
            }
        }

        public bool Show(TapEvent tapEvent)
        {
            Setup(tapEvent);
            return Show();
        }

        /// <summary>
        /// Returns false when already visible, so PlayTapEventView won't register the screen twice.
        /// The pool is initialised and both subscriptions are made before tapping is enabled.
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                _tapEventPanel.localScale = Vector3.one;
                _eventTapEffect.gameObject.SetActive(true);
                _tapEventPanel.gameObject.SetActive(true);
                if (OnShow != null)
                {
                    OnShow();
                }

                Singleton<ObjectPoolsManager>.Instance.TapEffectsPool.Initialize();

                _context.TapEventsModule.Controller.OnTimeLeftChange += TapEventsController_OnTimeLeftChange;
                TapEvent.OnEventEnd += TapsEventsController_OnEventEnd;
                _canTap = true;
                Singleton<GameAudioController>.Instance.PlayTapEventStartSound();
                Singleton<GameAudioController>.Instance.PlayTapEventMusic(true);

                return true;
            }
            return false;
        }

        /// <summary>
        /// HideStart unregisters the screen at once, while ClearTapEventValues and HideEnd, which
        /// destroys this object, wait for the 0.3 s scale-down. The end flow through TapEventsView
        /// starts right away, in parallel with the tween.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _context.HideStart();
                _tapEventPanel.DOScale(0f, 0.3f).SetEase(Ease.InOutQuad).OnComplete(delegate ()
                {
                    _tapEventPanel.gameObject.SetActive(false);
                    ClearTapEventValues();
                    _context.HideEnd();
                    if (OnHide != null)
                    {
                        OnHide();
                    }
                });
                _context.TapEventsView.PlayTapEventEnd(_tapEvent);
            }
        }
    }
}
