/*
 * Shows the active time boost in the scene: effect objects at the camera's left and right edges,
 * plus a sliding panel with a countdown. It follows TimeBoostController's change event. While a
 * boost is active it shows the effects and registers with UpdateManager to refresh the countdown
 * every frame; when the boost ends it hides them and unregisters. Initialize places the edge
 * effects and applies the current state once before subscribing.
 */
using System.Collections.Generic;
using DG.Tweening;
using MilkshakeTween;
using TMPro;
using UnityEngine;
using MEC;

namespace com.RalleVel.DeathTycoon
{
    public class TimeBoostView : Singleton<TimeBoostView>, IUpdatable
    {
        #region Variables
        [SerializeField] private Transform _activeEffects = default;
        [SerializeField] private Transform _leftTimeBoost = default;
        [SerializeField] private Transform _rightTimeBoost = default;
        [SerializeField] private RectTransform _timeBoostPanel = default;
        [SerializeField] private TMP_Text _timeBoostText = default;
        UpdateNodeInfo _nodeInfo = null;
        #endregion

        #region Properties
        public UpdateNodeInfo UpdateNode { get => _nodeInfo; set => _nodeInfo = value; }
        #endregion

        #region Pre-Registered
        private void OnDestroy()
        {
            if (Singleton<TimeBoostController>.HasInstance)
            {
                Singleton<TimeBoostController>.Instance.OnActiveBoostChange -= this.TimeBoostController_OnActiveBoostChange;
            }
        }
        #endregion

        #region Methods
        public void OnUpdate()
        {
            // Shows a fixed zero label once the end time has passed, instead of formatting a
            // negative span.
            if (Singleton<TimeBoostController>.Instance.ActiveBoostEndTime > Time.time)
            {
                _timeBoostText.text = GameFramework.BigNumbersHelper.FormatAsTime(Singleton<TimeBoostController>.Instance.ActiveBoostEndTime - Time.time, true);
            }
            else
            {
                _timeBoostText.text = "0s.";
            }
        }

        private void SetActiveEffects()
        {
            if (Singleton<TimeBoostController>.Instance.IsBoostActive)
            {
                _activeEffects.gameObject.SetActive(true);
                _timeBoostPanel.gameObject.SetActive(true);
                // Slides the panel in to x -30 over 0.2; hiding slides it to 275 and deactivates
                // it only after that tween completes.
                _timeBoostPanel.DOAnchorPosX(-30, 0.2f);
                Singleton<UpdateManager>.Instance.Add(this);
            }
            else
            {
                _activeEffects.gameObject.SetActive(false);
                _timeBoostPanel.DOAnchorPosX(275, 0.2f).OnComplete(() =>
                {
                    _timeBoostPanel.gameObject.SetActive(false);
                });
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        void TimeBoostController_OnActiveBoostChange()
        {
            this.SetActiveEffects();
        }
        #endregion

        #region Public Methods
        public void Initialize()
        {
            // Half the visible width of an orthographic camera, since orthographicSize is half the
            // height scaled here by the aspect ratio; for example, size 5 at 1920x1080 gives about
            // 8.89 units.
            float cameraWidth = Camera.main.orthographicSize * Camera.main.pixelWidth / Camera.main.pixelHeight;
            _leftTimeBoost.localPosition = new Vector3(-cameraWidth, 0, 0);
            _rightTimeBoost.localPosition = new Vector3(cameraWidth, 0, 0);
            // Applies the state once, so a boost already active at this point is shown; later
            // changes arrive through the event.
            this.SetActiveEffects();
            Singleton<TimeBoostController>.Instance.OnActiveBoostChange += this.TimeBoostController_OnActiveBoostChange;
        }
        #endregion
    }
}
