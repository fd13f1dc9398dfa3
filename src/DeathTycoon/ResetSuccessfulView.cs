/*
 * Shows the screen that follows a successful reset. Show registers the view, locks camera dragging
 * and sets the info text: the first-reset message plus an FTUE step, or the prestige bonus as a
 * percentage. It then animates the overlay, panel and character in. Hide slides everything out,
 * and only once that tween completes does it deactivate the objects, clear the text, unlock the
 * camera and raise OnHide. _isVisible turns repeated Show or Hide calls into no-ops.
 */
using System;
using I2.Loc;
using com.RalleVel.GameFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
  public class ResetSuccessfulView : ScreenBehaviour
  {
    [SerializeField]
    private Image _overlayImage;

    [SerializeField]
    private Image _characterImage;

    [SerializeField]
    private RectTransform _resetSuccessfullPanel;

    [SerializeField]
    private TMP_Text _infoText;

    private bool _isVisible;

    public override event Action OnShow;
    public override event Action OnHide;

    public override bool Show()
    {
      if (!_isVisible)
      {
        _isVisible = true;
        ViewManager.Add(this);

        Singleton<GameAudioController>.Instance.PlayWelcomeSound();

        UnityEngine.Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;

        // A prestige count of zero is taken as the first reset, which gets its own message and
        // FTUE step.
        if(FindObjectOfType<PrestigeModule>().Controller.PrestigesCount == 0)
        {
          _infoText.text = ScriptLocalization.Get("Reset.Successfull.FirstReset");
          FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_3);
        }
        else
        {
          // The multiplier is turned into a bonus percentage. For example, 1.25 gives (1.25-1)*100
          // = 25, which is then formatted with a suffix.
          _infoText.text = string.Format(ScriptLocalization.Get("Reset.Successfull.Info"), BigNumbersHelper.FormatWithSuffix((FindObjectOfType<PrestigeModule>().Controller.CurrentPrestigeMultiplier - 1) * 100d, false));
        }
        // The start state is set before activation so nothing flashes in its last position: the
        // overlay is fully transparent, the panel sits off to the left and the character sits
        // below the screen.
        _overlayImage.color = new Color(0f, 0f, 0f, 0f);
        _resetSuccessfullPanel.anchoredPosition = new Vector2(-1380f, 150f);
        _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060f);
        _resetSuccessfullPanel.gameObject.SetActive(true);
        _characterImage.gameObject.SetActive(true);
        _overlayImage.gameObject.SetActive(true);

        // The joined tweens run together. The overlay fades to 0.8 alpha in 0.2 s while the panel
        // and character move in over 0.3 s with an OutBack overshoot.
        DOTween.Sequence()
          .Append(_overlayImage.DOFade(0.8f, 0.2f))
          .Join(_resetSuccessfullPanel.DOAnchorPos(new Vector2(0, 215), 0.3f).SetEase(Ease.OutBack))
          .Join(_characterImage.rectTransform.DOAnchorPosY(-30, 0.3f).SetEase(Ease.OutBack));
        
          // OnShow fires right away rather than when the animation ends.
          OnShow?.Invoke();
          return true;
      }
      return false;
    }

    public override void Hide()
    {
      if (_isVisible)
      {
        // The flag is cleared at the start of the hide, before the exit animation has finished.
        _isVisible = false;
        ViewManager.Remove(this);
        Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

        if (FindObjectOfType<PrestigeModule>().Controller.PrestigesCount == 0)
        {
          FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_3_1);
        }

        Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
        // The panel leaves to the right at x 1380, the side opposite its entry, and the character
        // drops back to -1060.
        DOTween.Sequence().Append(_characterImage.rectTransform.DOAnchorPosY(-1060f, 0.3f))
          .Join(_resetSuccessfullPanel.DOAnchorPos(new Vector2(1380f, 280f), 0.2f))
          .Join(_overlayImage.DOFade(0, 0.2f)).OnComplete(() => 
          {
            _characterImage.gameObject.SetActive(false);
            _resetSuccessfullPanel.gameObject.SetActive(false);
            _overlayImage.gameObject.SetActive(false);

            _infoText.text = string.Empty;

            // The camera unlock and OnHide wait for the tween to complete, so listeners run only
            // after the view is fully hidden.
            UnityEngine.Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = false;
            OnHide?.Invoke();
          });
      }
    }
  }
}
