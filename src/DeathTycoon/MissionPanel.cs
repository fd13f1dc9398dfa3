/*
 * Shows one daily mission row: its description, progress text, a progress slider and a cycle
 * button that swaps the mission through a rewarded ad. DailyMissionsScreen calls Setup once and
 * SetNewMission after each reset. Cycle listens for the ad starting or the request failing. Once
 * the ad starts, the panel listens for it closing, and a rewarded close cycles the mission and
 * slides the panel out and back with the new values. Localization changes refresh the text.
 */
using DG.Tweening;
using I2.Loc;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Panel with a mission to display in <see cref="DailyMissionsScreen"/>.
    /// </summary>
    public class MissionPanel : BetterBehaviour
    {
        [SerializeField]
        private TMP_Text _descriptionText;
        [SerializeField]
        private Slider _progressSlider;
        [SerializeField]
        private Image _progressCompleteSliderFill;
        [SerializeField]
        private TMP_Text _progressText;
        [SerializeField]
        private Button _cycleButton;
        [SerializeField]
        private Warning _videoNotAvailableWarning;

        /// <summary>
        /// Its Context supplies the ads module and the ad-request view.
        /// </summary>
        private DailyMissionsScreen _screen;
        private Mission _mission;

        #region BetterBehaviours

        /// <summary>
        /// Releases every subscription, since the panel can be destroyed while an ad flow is still
        /// pending.
        /// </summary>
        private void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;

            if (_screen != null)
            {
                if (_screen.Context != null && _screen.Context.AdsModule != null)
                {
                    _screen.Context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
                    _screen.Context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
                    _screen.Context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
                }
            }
        }

        /// <summary>
        /// Refreshes the values because SetNewMission skips its animation while the panel is
        /// inactive, and progress may have changed while it was hidden.
        /// </summary>
        private void OnEnable()
        {
            if (_mission != null)
            {
                SetMissionValues();
            }
        }

        #endregion

        #region Misc

        private void SetWatchVideoButton()
        {
            _cycleButton.Enabled = _screen.Context.AdsModule.Controller.IsRewardedAdReady;
        }

        /// <summary>
        /// Slides 930 units left in 0.2s, applies the new values while off-screen, jumps to +930
        /// and slides back to 0.
        /// </summary>
        private void ChangeMission()
        {
            RectTransform.DOAnchorPosX(-930, 0.2f)
            .OnComplete(() =>
            {
                SetMissionValues();
                RectTransform.anchoredPosition = new Vector2(930, RectTransform.anchoredPosition.y);
                RectTransform.DOAnchorPosX(0, 0.2f);
            });
        }

        /// <summary>
        /// A completed mission shows "Completed", the full fill and no cycle button. Otherwise the
        /// text shows progress over target with number suffixes, the slider runs from 0 to 1 using
        /// GetProgress, and the cycle button appears only if the mission hasn't been cycled yet.
        /// </summary>
        private void SetMissionValues()
        {
            _descriptionText.text = _mission.CompleteConditionController.Description;

            if (_mission.Completed)
            {
                _progressText.text = ScriptLocalization.Get("Completed");
                _progressCompleteSliderFill.ChangeActive(true);
                _cycleButton.ChangeActive(false);
            }
            else
            {
                _progressText.text = $"{BigNumbersHelper.FormatWithSuffix(_mission.CompleteConditionController.Progress, false)}/{BigNumbersHelper.FormatWithSuffix(_mission.CompleteConditionController.CompleteValue, false)}";
                _progressSlider.maxValue = 1;
                _progressSlider.value = BigNumbersHelper.GetProgress(_mission.CompleteConditionController.Progress, _mission.CompleteConditionController.CompleteValue);
                _progressCompleteSliderFill.ChangeActive(false);
                _cycleButton.ChangeActive(!_mission.Cycled);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// A failed request ends the flow. Both the start and failure handlers are removed so a
        /// later attempt doesn't subscribe them twice.
        /// </summary>
        private void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            _screen.Context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _screen.Context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
        }


        /// <summary>
        /// Once the ad has started, failure no longer applies, so the panel listens for the ad
        /// closing instead.
        /// </summary>
        private void AdsLocator_OnRewardedAdStart()
        {
            _screen.Context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _screen.Context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;

            _screen.Context.AdsModule.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
        }

        /// <summary>
        /// A one-shot handler. A rewarded close cycles the mission and animates in the replacement.
        /// </summary>
        private void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            _screen.Context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            // Cycle if the ad was rewarded.
            if (rewarded)
            {
                _mission.Cycle(); // Cycle mission.
                ChangeMission();
            }
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            SetWatchVideoButton();
        }

        /// <summary>
        /// Re-reads the description. Only a completed mission's progress text is rewritten, because
        /// the numeric progress text doesn't depend on language.
        /// </summary>
        private void LocalizationManager_OnLocalizeEvent()
        {
            _descriptionText.text = _mission.CompleteConditionController.Description;

            if (_mission.Completed)
            {
                _progressText.text = ScriptLocalization.Get("Completed");
            }
        }

        #endregion

        #region API

        /// <summary>
        /// OnDestroy removes the localization subscription added here.
        /// </summary>
        public void Setup(DailyMissionsScreen screen, Mission mission)
        {
            _screen = screen;
            _mission = mission;

            SetMissionValues();
            I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
        }

        /// <summary>
        /// While the panel is inactive, only the mission reference changes; OnEnable applies the
        /// values later.
        /// </summary>
        public void SetNewMission(Mission mission)
        {
            _mission = mission;

            if (gameObject.activeInHierarchy)
            {
                ChangeMission();
            }
        }

        #region Cycle

        /// <summary>
        /// Does nothing if the mission was already cycled. The handlers are subscribed before the
        /// request view is shown and ShowRewardedAd is called, so events raised during the request
        /// are caught.
        /// </summary>
        public void Cycle()
        {
            if (!_mission.Cycled)
            {
                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                _screen.Context.AdsModule.Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
                _screen.Context.AdsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;
                _screen.Context.RequestAdView.Show();

                // AdReward.
                var reward = new AdReward(AdReward.ECategory.Item, "ABSTRACT", "questChange", 1);

                // Show ad.
                _screen.Context.AdsModule.Controller.ShowRewardedAd("missionCycle", reward);
            }
        }

        /// <summary>
        /// Plays a warning sound and shows the video-not-available warning.
        /// </summary>
        public void VideoNotAvailable()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
            _videoNotAvailableWarning.Show();
        }

        #endregion

        #endregion
    }
}
