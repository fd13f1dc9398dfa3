/*
 * Shows and hides the credits panel for its CreditsView, playing a sound each way and raising
 * OnShow or OnHide once per change of visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace com.RalleVel.DeathTycoon
{
    public class CreditsScreen : ScreenBehaviour
    {
        [SerializeField] private RectTransform _creditsPanel = null;
        private CreditsView _context = null;
        private bool _isVisible = false;
        
        public override event Action OnShow;
        public override event Action OnHide;

        public void Setup(CreditsView context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns true only when the screen was hidden before, and that is what makes CreditsView
        /// add it to ViewManager.
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;

                GameAudioController.Instance.PlayGenericButtonSound();

                _creditsPanel.gameObject.SetActive(true);

                OnShow?.Invoke();

                return true;
            }

            return false;
        }

        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                // HideStart and HideEnd are the owner's callbacks. HideEnd destroys this object,
                // but Unity destroys objects at the end of the frame, so OnHide still fires later
                // in this same call.
                _context.HideStart();

                GameAudioController.Instance.PlayCloseButtonSound();

                _creditsPanel.gameObject.SetActive(false);

                _context.HideEnd();

                OnHide?.Invoke();
            }
        }
        
    }
}
