/*
 * Shows a one-time story once the first generator reaches the auto-collect level, and locks camera
 * dragging while the story runs. Initialize reads the saved completion flag. Only when that flag
 * is unset and generator 0 is still below GeneratorsController.AutoCollectLevel does it subscribe
 * to that generator's level changes. When the threshold is met, the handler unsubscribes itself
 * and BeginTutorial caches the first generator panel, then ShowTutorial opens the story. The
 * story's completion callback runs EndTutorial, which hides the tutorial UI, unlocks the camera
 * and sets IsOver.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Localization;
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.UI.Animations;
using com.RalleVel.GameFramework.UI.Tweens;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  public class AutoCollectTutorial : Singleton<AutoCollectTutorial>
  {
    [SerializeField, BoxGroup("UI")] private Canvas[] _showCanvas = null;
    [SerializeField, BoxGroup("UI")] private Transform[] _hideComponents = null;
    [SerializeField, BoxGroup("UI")] private VerticalDraggableCamera _draggableCamera = null;

    [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _autoCollectStoryTexts = null;

    private bool _isOver = false;
    /// <summary>
    /// True if the saved flag was set when Initialize ran, or once the story has finished in this
    /// session through EndTutorial.
    /// </summary>
    public bool IsOver { get { return _isOver; } }

    private GeneratorPanel _generator0Panel = null;

    private RectTransform _hand = null;

    /// <summary>
    /// Removes the level-change handler in case the threshold was never reached; the HasInstance
    /// guard skips this when no controller instance exists.
    /// </summary>
    private void OnDestroy()
    {
      if (GeneratorsController.HasInstance && GeneratorsController.Instance.Generators[0] != null)
      {
        GeneratorsController.Instance.Generators[0].OnLevelChange -= Generator0_OnLevelChange;
      }
    }

    private void BeginTutorial()
    {
      _generator0Panel = Singleton<GeneratorsView>.Instance.GeneratorsPanels[0];

      ShowTutorial();
    }

    private void ShowTutorial()
    {
      // Camera drag stays locked for the whole story; EndTutorial is the only place in this class
      // that unlocks it.
      _draggableCamera.MovementLocked = true;

      // EndTutorial is passed as the story's completion callback, so the tutorial only finishes
      // when the story sequence ends.
      Singleton<TutorialView>.Instance.ShowStory(_autoCollectStoryTexts, () => EndTutorial(), true);
    }

    private void HideTutorial()
    {
      Singleton<TutorialView>.Instance.HideStory();

      Singleton<TutorialView>.Instance.Hide();
    }

    private void EndTutorial()
    {
      HideTutorial();

      _draggableCamera.MovementLocked = false;

      _isOver = true;
    }

    /// <summary>
    /// Uses &gt;= so a jump past the threshold still triggers; for example, with AutoCollectLevel
    /// 10, a jump from level 8 to 12 starts the story. The handler unsubscribes before
    /// BeginTutorial so the story opens only once.
    /// </summary>
    private void Generator0_OnLevelChange(uint change)
    {
      if (GeneratorsController.Instance.Generators[0].Level >= GeneratorsController.Instance.AutoCollectLevel)
      {
        GeneratorsController.Instance.Generators[0].OnLevelChange -= Generator0_OnLevelChange;

        BeginTutorial();
      }
    }

    private void SoftCurrencyView_OnSoftCurrencyChange()
    {
      // Verificar o ouro na tela e o real
      if (GeneratorsController.Instance.Generators[0].UpgradeCost <= Singleton<EconomyView>.Instance.SoftCurrency &&
        GeneratorsController.Instance.Generators[0].UpgradeCost <= EconomyController.Instance.SoftCurrency)
      {
        Singleton<EconomyView>.Instance.OnSoftCurrencyChange -= SoftCurrencyView_OnSoftCurrencyChange;

        ShowTutorial();
      }
    }

    public void Initialize()
    {
      _isOver = GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.AutoCollectTutorialOver;

      // If the saved flag is unset but generator 0 is already at or above AutoCollectLevel,
      // nothing is subscribed and the tutorial does not start in this session.
      if (!_isOver && GeneratorsController.Instance.Generators[0].Level < GeneratorsController.Instance.AutoCollectLevel)
      {
        GeneratorsController.Instance.Generators[0].OnLevelChange += Generator0_OnLevelChange;
      }
    }
  }
}
