/*
 * Pop-up shown after a prestige reset. Show chooses the text: a first-reset message plus a
 * first-time-flow step when the count is zero, otherwise the bonus percentage from the prestige
 * multiplier. It then places the overlay, panel and character at their start positions and slides
 * them in with one DOTween sequence. Hide records another first-time-flow step when the count is
 * zero and slides everything out, and only when that sequence completes are the objects
 * deactivated, the camera unlocked and the owner's HideEnd called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace com.RalleVel.DeathTycoon
{
    public class PrestigeSuccessfullScreen : ScreenBehaviour
    {
        [SerializeField] private Image _overlayImage = null;
        [SerializeField] private Image _characterImage = null;
        [SerializeField] private RectTransform _resetSuccessfullPanel = null;
        [SerializeField] private TMP_Text _infoText = null;

        private PrestigeSuccessfullView _context = null;
        private bool _isVisible = false;
        
        public override event Action OnShow;
        public override event Action OnHide;

        public void Setup(PrestigeSuccessfullView context)
        {
            _context = context;
        }

        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;

                GameAudioController.Instance.PlayWelcomeSound();

                // The count is read live from the prestige controller, so the branch depends on
                // its value when the pop-up opens.
                if(_context.PrestigeModule.Controller.PrestigesCount == 0)
                {
                    _infoText.text = I2.Loc.ScriptLocalization.Get("Reset.Successfull.FirstReset");     
                    _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_3);

                }
                else
                {
                    // The bonus is shown as a percentage above the base: a multiplier of 1.5 gives
                    // (1.5 - 1) * 100 = 50.
                    _infoText.text = string.Format(I2.Loc.ScriptLocalization.Get("Reset.Successfull.Info"), com.RalleVel.GameFramework.BigNumbersHelper.FormatWithSuffix((_context.PrestigeModule.Controller.CurrentPrestigeMultiplier - 1) * 100));
                }
               
                // Setting initial state
                _overlayImage.color = new Color(0,0,0,0);
                // The panel starts to the left of view and the character below it, and the tweens
                // move them in from these positions.
                _resetSuccessfullPanel.anchoredPosition = new Vector2(-1380, 150);
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060);
                _resetSuccessfullPanel.gameObject.SetActive(true);
                _characterImage.gameObject.SetActive(true);
                _overlayImage.gameObject.SetActive(true);

                // All three tweens run together: the overlay fades to 0.8 over 0.2 s while the
                // panel and the character slide in over 0.3 s with OutExpo easing.
                Sequence _openUpgradeTween = DOTween.Sequence()                                     // Create Sequence
                .Append(_overlayImage.DOFade(0.8f, 0.2f))                                           // Overlay fade
                .Join(_resetSuccessfullPanel.DOAnchorPos(new Vector2(0, 215), 0.3f).SetEase(Ease.OutExpo))  // Panel Slide
                .Join(_characterImage.rectTransform.DOAnchorPosY(-30, 0.3f).SetEase(Ease.OutExpo)); // Character slide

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

                // The screen leaves ViewManager at once, while its destruction waits for the exit
                // tween to finish.
                _context.HideStart();

                GameAudioController.Instance.PlayGenericButtonSound();
                
                if (_context.PrestigeModule.Controller.PrestigesCount == 0)
                {
                    _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_3_1);                   
                }

                GameAudioController.Instance.PlayGenericButtonSound();

                // The panel leaves to the right and the character drops below view; the completion
                // callback does the cleanup after the longest tween, 0.3 s.
                Sequence _openUpgradeTween = DOTween.Sequence()                                     // Create Sequence
                    .Append(_characterImage.rectTransform.DOAnchorPosY(-1060, 0.3f))                             // Character descend
                    .Join(_resetSuccessfullPanel.DOAnchorPos(new Vector2(1380, 280), 0.2f))         // First Panels starts moving away
                    .Join(_overlayImage.DOFade(0, 0.2f)).OnComplete(() =>                           // Overlay fade
                    {
                        _characterImage.gameObject.SetActive(false);
                        _resetSuccessfullPanel.gameObject.SetActive(false);
                        _overlayImage.gameObject.SetActive(false);

                        _infoText.text = string.Empty;

                        (Camera.main.GetComponent<VerticalDraggableCamera>()).MovementLocked = false;

                        // Setting to Hidden
                        _context.HideEnd();

                        OnHide?.Invoke();
                    });
            }
        }
        
    }
}
