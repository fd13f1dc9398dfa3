/*
 * Shows one location slot of the prestige screen in one of four looks, chosen by comparing its
 * index with the manager's current location index, and then plays step-by-step transition
 * animations on it. Initialize must run first, because every other method reads the _context and
 * _locationIndex it stores. Each animation method ends by invoking the callback it was given, so a
 * caller can chain them. The callback is invoked directly, so a null one throws when the tween
 * finishes.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace com.RalleVel.DeathTycoon
{
    public class LocationView : BetterBehaviour
    {
        [SerializeField]
        private Image _lockedEntrance;
        [SerializeField]
        private Image _lockedFranchiseIcon;
        [SerializeField]
        private Image _unlockedEntrance;
        [SerializeField]
        private Image _unlockedPanel;
        [SerializeField]
        private RectTransform _unlockedBackground;
        [SerializeField]
        private Image _unlockedFranchiseIcon;
        [SerializeField]
        private TMP_Text _unlockedProgressText;
        [SerializeField]
        private ImageColorFlick _completedHightlight;

        private PrestigeView _context;
        private int _locationIndex;

        /// <summary>
        /// World position of the locked franchise icon, exposed so another object can be placed
        /// over this slot.
        /// </summary>
        public Vector3 PointerPosition => _lockedFranchiseIcon.rectTransform.position;

        public void Initialize(PrestigeView context, int locationIndex)
        {
            this._context = context;
            this._locationIndex = locationIndex;

            // The four branches, traced with current index 2: indices 0 and 1 are completed, index
            // 2 is current, index 3 is the next locked slot shown in white, and index 4 or higher
            // is a locked slot shown in black.
            if (_locationIndex < _context.PrestigeLocationsModule.Manager.CurrentLocationIndex)
            {
                // A completed location shows its target on both sides of the slash, so a target of
                // 5 reads "5/5".
                _unlockedProgressText.text = string.Format("{0}/{0}", _context.PrestigeLocationsModule.Manager.Locations[locationIndex].PrestigesToComplete);

                _lockedEntrance.gameObject.SetActive(false);
                _lockedFranchiseIcon.gameObject.SetActive(false);
                _unlockedEntrance.gameObject.SetActive(true);
                _unlockedPanel.gameObject.SetActive(true);
                // PlayOnEnable is set before the highlight object is activated, and Play is also
                // called explicitly afterwards.
                _completedHightlight.PlayOnEnable = true;
                _completedHightlight.gameObject.SetActive(true);

                _completedHightlight.Play();
            }
            else if (_locationIndex == _context.PrestigeLocationsModule.Manager.CurrentLocationIndex)
            {
                // The current location shows stars earned against its target, so 3 stars toward 5
                // reads "3/5".
                _unlockedProgressText.text = string.Format("{0}/{1}", _context.PrestigeLocationsModule.Manager.CurrentLocationStars,
                    _context.PrestigeLocationsModule.Manager.Locations[locationIndex].PrestigesToComplete);

                _lockedEntrance.gameObject.SetActive(false);
                _lockedFranchiseIcon.gameObject.SetActive(false);
                _unlockedEntrance.gameObject.SetActive(true);
                _unlockedPanel.gameObject.SetActive(true);
            }
            else if (_locationIndex == _context.PrestigeLocationsModule.Manager.CurrentLocationIndex + 1)
            {
                // White marks the one locked location that comes next. Black, in the branch below,
                // marks every location after it, and SetNextEntrance later brightens a black
                // entrance to white.
                _lockedEntrance.color = Color.white;
                
                _lockedEntrance.gameObject.SetActive(true);
                _lockedFranchiseIcon.gameObject.SetActive(true);
                _unlockedEntrance.gameObject.SetActive(false);
                _unlockedPanel.gameObject.SetActive(false);
            }
            else
            {
                _lockedEntrance.color = Color.black;

                _lockedEntrance.gameObject.SetActive(true);
                _lockedFranchiseIcon.gameObject.SetActive(true);
                _unlockedEntrance.gameObject.SetActive(false);
                _unlockedPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Refreshes the progress text, then pulses the unlocked icon from its scale up to 1.2 and
        /// back down to 1, with each step taking 0.1 s. If stars are still below the target it
        /// calls onComplete at once. Otherwise it fades the completion highlight in over 0.2 s,
        /// starts it, and only then calls onComplete.
        /// </summary>
        public void SetResetProgress(Action onComplete)
        {
            _unlockedProgressText.text = string.Format("{0}/{1}", _context.PrestigeLocationsModule.Manager.CurrentLocationStars,
                _context.PrestigeLocationsModule.Manager.Locations[_locationIndex].PrestigesToComplete);

            DOTween.Sequence()
                   .Append(_unlockedFranchiseIcon.rectTransform.DOScale(1.2f, 0.1f))
                   .Append(_unlockedFranchiseIcon.rectTransform.DOScale(1, 0.1f))
                        .OnComplete(() =>
                        {
                            if (_context.PrestigeLocationsModule.Manager.CurrentLocationStars < _context.PrestigeLocationsModule.Manager.Locations[_locationIndex].PrestigesToComplete)
                            {
                                onComplete.Invoke();
                            }
                            else
                            {
                                // The highlight starts fully transparent so that DOFade animates
                                // it up from invisible.
                                _completedHightlight.Image.color = new Color(1, 1, 1, 0);
                                _completedHightlight.gameObject.SetActive(true);

                                _completedHightlight.Image.DOFade(1, 0.2f)
                                     .OnComplete(() =>
                                     {
                                         _completedHightlight.Play();
                                         onComplete.Invoke();
                                     });
                            }
                        });
        }

        /// <summary>
        /// The unlocked entrance starts transparent, and its material's _FlashAmount starts at 1.
        /// The locked icon shrinks to 0 over 0.1 s, and then the two entrances swap visibility. The
        /// locked entrance fades out while the unlocked one fades in; Join makes these run together
        /// over 0.5 s. Finally _FlashAmount eases to 0 over 1 s before onComplete is called.
        /// </summary>
        public void SetUnlockEntrance(Action onComplete)
        {
            _unlockedEntrance.color = new Color(1, 1, 1, 0);
            _unlockedEntrance.material.SetFloat("_FlashAmount", 1);

            DOTween.Sequence()
                .Append(_lockedFranchiseIcon.rectTransform.DOScale(0, 0.1f).SetEase(Ease.InBack))
                   .AppendCallback(() =>
                   {
                       _lockedFranchiseIcon.gameObject.SetActive(false);
                       _unlockedEntrance.gameObject.SetActive(true);
                   })
                   .Append(_lockedEntrance.DOFade(0, 0.5f))
                   .Join(_unlockedEntrance.DOFade(1, 0.5f))
                        .OnComplete(() =>
                        {
                            _unlockedEntrance.material.DOFloat(0, "_FlashAmount", 1)
                                .SetEase(Ease.InOutFlash)
                                .OnComplete(() =>
                                {
                                    onComplete.Invoke();
                                });
                        });
        }

        /// <summary>
        /// The background starts collapsed on X, the icon at scale zero and the text transparent.
        /// The background then widens over 0.2 s. After that the icon pops in over 0.15 s while the
        /// text fades in over 0.2 s in parallel, so the whole sequence lasts about 0.4 s.
        /// </summary>
        public void ShowUnlockPanel(Action onComplete)
        {
            _unlockedBackground.localScale = new Vector3(0, 1, 1);
            _unlockedFranchiseIcon.rectTransform.localScale = Vector3.zero;
            _unlockedProgressText.color = new Color(1, 1, 1, 0);
            _unlockedPanel.gameObject.SetActive(true);
            _unlockedBackground.gameObject.SetActive(true);

            DOTween.Sequence()
                .Append(_unlockedBackground.DOScaleX(1, 0.2f))
                .Append(_unlockedFranchiseIcon.rectTransform.DOScale(1, 0.15f)
                                                            .SetEase(Ease.OutBack))
                .Join(_unlockedProgressText.DOFade(1, 0.2f))
                    .OnComplete(() =>
                    {
                        onComplete.Invoke();
                    });
        }

        /// <summary>
        /// Tweens the locked entrance to the white used for the next location, taking 0.5 s.
        /// </summary>
        public void SetNextEntrance(Action onComplete)
        {
            _lockedEntrance.DOColor(Color.white, 0.5f)
                .OnComplete(() =>
                {
                    onComplete.Invoke();
                });
        }
    }
}
