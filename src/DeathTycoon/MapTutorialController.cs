/*
 * Runs the opening map tutorial. Init shows the intro view; once that view hides, the controller
 * opens the prestige view and plays its story text. Page advances and the end of the story record
 * first-time-flow steps. When the story ends, further paging is blocked, a prestige listener is
 * attached and the confirm-reset button pops in. The first prestige afterwards records the final
 * step and detaches the listener.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Snaps;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Generators.Profits;
using com.RalleVel.GameFramework.Generators.Improves;
using DG.Tweening;
using UnityEngine;

namespace com.RalleVel.DeathTycoon {
  public class MapTutorialController:MonoBehaviour {
    #region Serialized
    #endregion

    #region Properties
    #endregion

    #region Fields
    private MapTutorialModule _context;
    #endregion

    #region Unity functions
    /// <summary>
    /// Removes handlers in case the component is destroyed before they unsubscribe themselves.
    /// </summary>
    private void OnDestroy() {
      if(_context != null && _context.IntroView != null) {
        _context.IntroView.OnHide -= IntroView_OnHide;
      }
      if(_context != null && _context.PrestigeView != null && _context.PrestigeView.PrestigeModule.Controller != null) {
        _context.PrestigeView.PrestigeModule.Controller.OnPrestige -= PrestigeController_OnPrestige;
      }
    }

    #endregion

    #region Tutorial 1
    /// <summary>
    /// Both story handlers are attached before Begin, so the first page change and the end of the
    /// story are not missed. Steps are recorded in this order: Show_popUp_1, then Show_popUp_2 as
    /// the story starts, then Press_popUp_2_1 and Press_popUp_2_2 when pages 0 and 1 advance.
    /// </summary>
    private void StartMapTutorial() {
      GameStateManager.IsTutorialActive = true;
      _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_1);
      _context.PrestigeView.Screen.StoryText.OnTextNext += (index) => {
        switch(index) {
          case 0:
            _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_2_1);
            break;
          case 1:
            _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_2_2);
            break;
        }
      };
      _context.PrestigeView.Screen.StoryText.OnStoryEnd += () => {
        _context.PrestigeView.Screen.StoryText.CanNext = false;
        _context.PrestigeView.PrestigeModule.Controller.OnPrestige += PrestigeController_OnPrestige;
        _context.PrestigeView.Screen.ConfirmResetButton.RectTransform.localScale = Vector3.zero;
        _context.PrestigeView.Screen.ConfirmResetButton.gameObject.SetActive(true);
        // The button was scaled to zero before being activated, so it grows to full size over 0.2
        // seconds with an OutBack ease.
        _context.PrestigeView.Screen.ConfirmResetButton.RectTransform.DOScale(1f, .2f).SetEase(Ease.OutBack);
      };
      _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_2);
      _context.PrestigeView.Screen.StoryText.Begin();
    }

    /// <summary>
    /// Unsubscribes first, so only the first prestige records Press_popUp_2_3.
    /// </summary>
    private void PrestigeController_OnPrestige() {
      _context.PrestigeView.PrestigeModule.Controller.OnPrestige -= PrestigeController_OnPrestige;
      _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_2_3);
    }
    #endregion

    #region Events
    private void IntroView_OnHide() {
      // Removing itself first means the prestige view and story start once, even if the intro is
      // hidden again.
      _context.IntroView.OnHide -= IntroView_OnHide;
      _context.PrestigeView.Show(true);
      StartMapTutorial();
    }
    #endregion

    #region Public
    public void Setup(MapTutorialModule context) {
      _context = context;
    }

    public void Init() {
      _context.IntroView.Show();
      _context.IntroView.OnHide += IntroView_OnHide;
    }

    public void Clear() {
      Destroy(this);
    }
    #endregion
  }
}
