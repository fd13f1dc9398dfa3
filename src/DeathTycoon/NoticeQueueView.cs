/*
 * Shows queued notices one at a time in a panel that slides in along X, stays for a while, then
 * slides out. AddNotice appends to the queue and starts the cycle only when nothing is being
 * shown. ShowNextNotice takes the head of the queue, fills the text and icon, wires an optional
 * click, and tweens the panel to x=0. After MinDuration, ExtraDuration either keeps the notice up
 * toward MaxDuration or ends it, and HidePanel slides out to x=300 before showing the next notice
 * or deactivating the panel. _panelTweener and _panelCoroutine hold whichever step is running, so
 * pause, resume and cancel act on that step.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace com.RalleVel.DeathTycoon
{
    public class NoticeQueueView : Singleton<NoticeQueueView>
    {
        [SerializeField] private RectTransform _noticePanel = null;
        [SerializeField] private TMP_Text _text = null;
        [SerializeField] private Image _image = null;
        [SerializeField] private EventTrigger _eventTrigger = null;

        private bool _showingNotices = false;
        private bool _pause = false;

        private List<QueueNotice> _noticesQueue = new List<QueueNotice>();
        private QueueNotice _currentNotice;
        private Tweener _panelTweener;
        private CoroutineHandle _panelCoroutine;

        private void ShowNextNotice()
        {
            _showingNotices = true;
            // The queue must be non-empty here; both callers add or check an item first.
            _currentNotice = _noticesQueue[0];
            _noticesQueue.RemoveAt(0);

            _text.text = _currentNotice.Message;
            _image.sprite = _currentNotice.Icon;

            // On click, the entry runs the notice's callback, clears the triggers so a second
            // click cannot fire it again, and starts the slide-out.
            if (_currentNotice.OnClick != null)
            {
                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.AddListener((eventData) =>
                {
                    _currentNotice.OnClick();
                    _eventTrigger.triggers.Clear();
                    EndCurrentNotice();
                });

                _eventTrigger.triggers.Add(entry);
            }

            _panelTweener = _noticePanel.DOAnchorPosX(0, 0.2f).OnComplete(() =>
            {
                _panelTweener = null;
                // The MEC delay is tied to the panel's GameObject, and the handle is kept so
                // EndCurrentNotice and pause/resume can reach it.
                _panelCoroutine = Timing.CallDelayed(_currentNotice.MinDuration, ExtraDuration, _noticePanel.gameObject);
            });

            // If notices were paused before this one started, the slide-in tween is held at once
            // and continues on ResumeNotices.
            if (_pause)
            {
                _panelTweener.Pause();
            }
        }

        private void ExtraDuration()
        {
            // Example: min 2 and max 5 gives 3 extra seconds. With an empty queue, CheckDuration
            // runs every 0.1 s for 3 s and then HidePanel runs. If another notice is already
            // waiting, the current one ends right after its minimum.
            var extraTime = _currentNotice.MaxDuration - _currentNotice.MinDuration;
            if (extraTime > 0 && _noticesQueue.Count == 0)
            {
                _panelCoroutine = Timing.CallPeriodically(extraTime, 0.1f, CheckDuration, HidePanel);
            }
            else
            {
                EndCurrentNotice();
            }
        }

        private void CheckDuration()
        {
            // A notice added during the extra time cuts the current one short, so new notices
            // never wait out the full maximum.
            if (_noticesQueue.Count > 0)
            {
                EndCurrentNotice();
            }
        }

        private void HidePanel()
        {
            // Kills a slide-in that is still running, for example when a click or cancel comes
            // mid-animation, so the two tweens do not fight over the position.
            if (_panelTweener != null)
            {
                _panelTweener.Kill();
            }

            _panelTweener = _noticePanel.DOAnchorPosX(300, 0.2f).OnComplete(() =>
            {
                _panelTweener = null;
                // Clearing here stops a click handler left from this notice from firing on the
                // next one.
                _eventTrigger.triggers.Clear();
                if (_noticesQueue.Count > 0)
                {
                    ShowNextNotice();
                }
                else
                {
                    // With the queue empty, the panel is deactivated and the flag reset, so the
                    // next AddNotice reactivates it and starts again.
                    _noticePanel.gameObject.SetActive(false);
                    _showingNotices = false;
                }
            });
        }

        public void AddNotice(string message, Sprite icon, float minDuration = 2, float maxDuration = 5, Action onClick = null)
        {
            _noticesQueue.Add(new QueueNotice(message, icon, minDuration, maxDuration, onClick));

            if (!_showingNotices)
            {
                _noticePanel.gameObject.SetActive(true);
                ShowNextNotice();
            }
        }

        /// <summary>
        /// Cancelling the current notice starts its slide-out. A queued one is removed without
        /// being shown, and any other notice is ignored.
        /// </summary>
        public void CancelNotice(QueueNotice notice)
        {
            if (notice == _currentNotice)
            {
                EndCurrentNotice();
            }
            else if (_noticesQueue.Contains(notice))
            {
                _noticesQueue.Remove(notice);
            }
        }

        public void EndCurrentNotice()
        {
            _currentNotice = null;

            // Stops a pending delay or periodic check so it cannot call HidePanel a second time
            // after this slide-out.
            Timing.KillCoroutines(_panelCoroutine);
            HidePanel();
        }

        /// <summary>
        /// Pauses whichever step is active: the slide tween if one exists, otherwise the timing
        /// coroutine. The flag also holds back the slide-in of the next notice.
        /// </summary>
        public void PauseNotices()
        {
            if (!_pause)
            {
                _pause = true;

                if (_showingNotices)
                {
                    if (_panelTweener != null)
                    {
                        _panelTweener.Pause();
                    }
                    else
                    {
                        Timing.PauseCoroutines(_panelCoroutine);
                    }
                }
            }
        }

        public void ResumeNotices()
        {
            if (_pause)
            {
                _pause = false;

                if (_showingNotices)
                {
                    if (_panelTweener != null)
                    {
                        _panelTweener.Play();
                    }
                    else
                    {
                        Timing.ResumeCoroutines(_panelCoroutine);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the data for one notice; values are set only through the constructor.
    /// </summary>
    public class QueueNotice
    {
        [SerializeField] private string _message = null;
        [SerializeField] private Sprite _icon = null;
        [SerializeField] private float _minDuration = 0;
        [SerializeField] private float _maxDuration = 0;
        [SerializeField] private Action _onClick = null;

        public QueueNotice(string message, Sprite icon, float minDuration = 2, float maxDuration = 5, Action onClick = null)
        {
            _message = message;
            _icon = icon;
            _minDuration = minDuration;
            _maxDuration = maxDuration;
            _onClick = onClick;
        }

        public string Message { get { return _message; } }
        public Sprite Icon { get { return _icon; } }
        public float MinDuration { get { return _minDuration; } }
        public float MaxDuration { get { return _maxDuration; } }
        public Action OnClick { get { return _onClick; } }
    }
}
