/*
 * Slides in a short notice when an expansion building's reward becomes claimable, then slides it
 * out after a delay. A static reward-change event subscribed in Start drives it. A qualifying
 * building is shown at once, or held as pending while the boxing_bag or drum screen is open and
 * shown on the next screen change that leaves both. Show and Hide share a visibility flag and one
 * tween field, so each new slide kills the one still running.
 */
using DG.Tweening;
using I2.Loc;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class BuildingExpansionNoticePanel : BetterBehaviour
    {
        [SerializeField]
        private RectTransform _noticePanel;
        [SerializeField]
        private RectTransform _noticeMessagePanel;
        [SerializeField]
        private TMPro.TMP_Text _messageText;
        [SerializeField]
        private Image _iconImage;

        /// <summary>
        /// Building whose icon and multiplier are displayed; it is nulled only when a slide-out
        /// completes.
        /// </summary>
        private ExpandGeneratorController _building;
        /// <summary>
        /// Building held back while boxing_bag or drum is showing; a later qualifying event during
        /// the wait replaces it.
        /// </summary>
        private ExpandGeneratorController _pendingBuilding;
        private bool _isVisible;
        private Tweener _panelTweener;

        private void OnDestroy()
        {
            ExpandGeneratorController.OnCanClaimRewardChange -= Building_OnCanClaimRewardChange;
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
        }

        void Start()
        {
            ExpandGeneratorController.OnCanClaimRewardChange += Building_OnCanClaimRewardChange;
        }

        private void Setup(ExpandGeneratorController building)
        {
            _building = building;
        }

        private void Building_OnCanClaimRewardChange(ExpandGeneratorController building)
        {
            // Only a building that can claim and whose generator level is above 1 qualifies; for
            // example, a claimable building at level 1 is ignored.
            if (building.CanClaimReward && building.Generator.Level > 1)
            {
                if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
                {
                    _pendingBuilding = building;
                    ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
                }
                else
                {
                    Setup(building);
                    Show();
                }
            }
        }

        private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
        {
            if (nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
                Setup(_pendingBuilding);
                Show();
            }
        }

        public void Show()
        {
            _iconImage.sprite = _building.Generator.Model.Icon;
            // Content is refreshed even when the panel is already visible, so a second building
            // swaps the icon and text in place while the first hide timer keeps running.
            _messageText.text = string.Format(ScriptLocalization.Get("BuildingExpansion.Notice"), _building.Expansions[_building.CurrentExpansionIndex].GeneratorPowerMultiplicator);
            if (!_isVisible)
            {
                _isVisible = true;
                // Killing an unfinished slide-out stops its completion callback, which would
                // otherwise deactivate the panel and clear the content just set.
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                _noticePanel.gameObject.SetActive(true);

                _panelTweener = _noticeMessagePanel.DOAnchorPosX(0, .2f).OnComplete(() =>
                {
                    _panelTweener = null;
                    // Hide runs two seconds after the slide-in ends; the delayed call is tied to
                    // the message panel's game object.
                    Timing.CallDelayed(2, Hide, _noticeMessagePanel.gameObject);
                });
            }
        }

        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }

                // The panel slides back to x 310; icon, text and building are cleared only when
                // this slide finishes.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(310, .2f).OnComplete(() =>
                {
                    _panelTweener = null;
                    _noticePanel.gameObject.SetActive(false);
                    _building = null;
                    _iconImage.sprite = null;
                    _messageText.text = null;
                });
            }
        }

        public void GoToBuildingExpansion()
        {
            ViewManager.HideAll();
            Singleton<ExpansionsView>.Instance.Show();
            // The building is passed on before Hide is called; Hide's completion callback later
            // nulls _building.
            Singleton<ExpansionsView>.Instance.ShowBuildingExpansions(_building);
            Hide();
        }
    }
}
