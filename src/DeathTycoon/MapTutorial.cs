/*
 * Drives the reset tutorial on the map. Initialize hides the close and reset controls, shows
 * ResetView and waits for IntroView to hide. StartResetTutorial then plays the story text and
 * records first-time-flow steps as pages advance. When the story ends, it starts listening for a
 * prestige and pops in the confirm button. The first prestige after that records the final step
 * and unsubscribes. OnDestroy detaches the handlers, and Clear removes both the story text and
 * this component.
 */
using System;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Prestige;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
  public class MapTutorial : Singleton<MapTutorial>
  {
    [SerializeField, BoxGroup("UI")]
    private Button _closeButton;

    [SerializeField, BoxGroup("UI")]
    private RectTransform _resetProgressPanel;
    [SerializeField, BoxGroup("UI")]
    private StoryText _storyText;
    [SerializeField, BoxGroup("UI")]
    private Button _confirmResetButton;
    [SerializeField, BoxGroup("UI")]
    private Button _resetButton;
    [SerializeField, BoxGroup("UI")]
    private Image _fade;

    private RectTransform _hand;

    /// <summary>
    /// Both unsubscriptions check first that their source still exists, so tearing down this
    /// component does not fail when IntroView or PrestigeModule is already gone.
    /// </summary>
    private void OnDestroy()
    {
      if (Singleton<IntroView>.HasInstance)
      {
        Singleton<IntroView>.Instance.OnHide -= IntroView_OnHide;
      }
      
      if (FindObjectOfType<PrestigeModule>() != null)
        FindObjectOfType<PrestigeModule>().Controller.OnPrestige -= Prestige_OnPrestige;
    }

    private void StartResetTutorial()
    {
      GameStateManager.IsTutorialActive = true;

      FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_1);
      

      // Only page indexes 0 and 1 record a step; any other index is ignored.
      _storyText.OnTextNext += index =>
      {
        switch (index)
        {
          case 0:
            FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_2_1);
            break;
          case 1:
            FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_2_2);
            break;
        }
      };

      // The prestige handler is attached only after the story ends, so a prestige that happens
      // while the text is still playing records no step.
      _storyText.OnStoryEnd += () =>
        {
          FindObjectOfType<PrestigeModule>().Controller.OnPrestige += Prestige_OnPrestige;

          // Scaling to zero before activating means the button never appears at full size; it then
          // grows to 1 over 0.2 s with an OutBack overshoot.
          _confirmResetButton.RectTransform.localScale = Vector3.zero;
          _confirmResetButton.gameObject.SetActive(true);
          _confirmResetButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        };
      // Show_popUp_2 is recorded before Begin, so it comes before the page-driven Press_popUp_2_1
      // and 2_2 steps.
      FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_2);
      _storyText.Begin();
    }

    private void Prestige_OnPrestige()
    { 
      // The handler removes itself first, so only the first prestige records Press_popUp_2_3.
      FindObjectOfType<PrestigeModule>().Controller.OnPrestige -= Prestige_OnPrestige;
      FindObjectOfType<GameStateModule>().FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_2_3);
    }

    private void IntroView_OnHide()
    {
      StartResetTutorial();
    }

    public void Initialize()
    {
      _closeButton.gameObject.SetActive(false);
      _resetProgressPanel.gameObject.SetActive(false);
      _resetButton.gameObject.SetActive(false);
      _storyText.gameObject.SetActive(true);

      Singleton<ResetView>.Instance.Show(false);

      Singleton<IntroView>.Instance.OnHide += IntroView_OnHide;
    }

    /// <summary>
    /// Only this component is destroyed, not its GameObject. Destroying it runs OnDestroy, which
    /// detaches the handlers.
    /// </summary>
    public void Clear()
    {
      UnityEngine.Object.Destroy(_storyText.gameObject);
      UnityEngine.Object.Destroy(this);
    }
  }
}
