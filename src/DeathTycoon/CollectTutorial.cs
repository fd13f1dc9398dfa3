/*
 * Guides the player, on a run with no resets, through collecting soft currency from the first
 * generator once it is at level 1. Initialize starts the tutorial at once at level 1, waits for a
 * level change while the level is below 1, and otherwise removes the component. BeginTutorial
 * locks camera drag, sets the global tutorial flag and spotlights generator panel 0 and the
 * configured canvases. It then shows the prompt, or first waits until currency is stored. The
 * first collect after the prompt ends the tutorial: it restores the camera and the flag and
 * destroys this component.
 */
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Localization;
using com.RalleVel.GameFramework.Reset;
using com.RalleVel.GameFramework.UI.Animations;
using com.RalleVel.GameFramework;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  public class CollectTutorial : Singleton<CollectTutorial>
  {
    [SerializeField, BoxGroup("UI")] private Canvas[] _showCanvas = null;
    [SerializeField, BoxGroup("UI")] private Transform[] _hideComponents = null;

    [SerializeField, BoxGroup("Texts")] private string _collectActionTextKey = string.Empty;

    private GeneratorPanel _generator0Panel = null;

    private Transform _hand = null;

    private void BeginTutorial()
    {
      // Camera movement is locked here; EndTutorial unlocks it.
      Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;
      GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = true;

      _generator0Panel = Singleton<GeneratorsView>.Instance.GeneratorsPanels[0];

      Singleton<TutorialView>.Instance.ShowGeneratorPanel(_generator0Panel);

      Singleton<TutorialView>.Instance.ShowCanvas(_showCanvas);

      // Collecting needs something stored, so when the stored amount is zero or less the prompt
      // waits for OnSoftCurrencyStore instead of showing now.
      if (GeneratorsController.Instance.Generators[0].SoftCurrencyStored <= 0d)
      {
        GeneratorsController.Instance.Generators[0].OnSoftCurrencyStore += Generator0_OnSoftCurrencyStore;
      }
      else
      {
        ShowTutorial();
      }
    }

    private void ShowTutorial()
    {
      Singleton<TutorialView>.Instance.ShowAction(_collectActionTextKey, true);

      // Subscribed only once the prompt is visible, so a collect before that does not end the
      // tutorial.
      GeneratorsController.Instance.Generators[0].OnSoftCurrencyCollect += Generator0_OnSoftCurrencyCollect;

      // The returned hand is kept so EndTutorial can destroy it; it is placed on the first
      // generator panel's canvas.
      _hand = Singleton<TutorialView>.Instance.ShowHand((RectTransform)_generator0Panel.OwnedCanvas.transform, new Vector3(-0.2f, -0.1f,
        -0.1f), 300f, Vector3.one);
    }

    private void EndTutorial()
    {
      // The null check covers ending before ShowTutorial ever created a hand.
      if (_hand != null)
      {
        Destroy(_hand.gameObject);
        _hand = null;
      }

      _generator0Panel = null;

      Singleton<TutorialView>.Instance.HideAction();

      Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = false;
      GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;

      Clean();
    }

    private void Clean()
    {
      // Destroys only this component, not its GameObject, so no handler or Initialize call on it
      // runs again.
      Destroy(this);
    }

    private void Generator0_OnLevelChange(uint change)
    {
      // Only an exact level of 1 starts the tutorial; at any other level the handler stays
      // attached.
      if (GeneratorsController.Instance.Generators[0].Level == 1)
      {
        GeneratorsController.Instance.Generators[0].OnLevelChange -= Generator0_OnLevelChange;

        BeginTutorial();
      }
    }

    private void Generator0_OnSoftCurrencyStore()
    {
      // Re-checks the stored amount so the prompt appears only when there is a positive balance to
      // collect.
      if (GeneratorsController.Instance.Generators[0].SoftCurrencyStored > 0)
      {
        GeneratorsController.Instance.Generators[0].OnSoftCurrencyStore -= Generator0_OnSoftCurrencyStore;

        ShowTutorial();
      }
    }

    private void Generator0_OnSoftCurrencyCollect(double softCurrencyCollected)
    {
      // Unsubscribes before ending so later collects do nothing; the collected amount itself is
      // not used.
      GeneratorsController.Instance.Generators[0].OnSoftCurrencyCollect -= Generator0_OnSoftCurrencyCollect;

      EndTutorial();
    }

    public void Initialize()
    {
      // Only a run with ResetCount 0 can show this tutorial; after any reset, or with generator 0
      // above level 1, Clean removes the component at once.
      if (ResetController.Instance.ResetCount == 0)
      {
        if (GeneratorsController.Instance.Generators[0].Level == 1)
        {
          BeginTutorial();
        }
        else if (GeneratorsController.Instance.Generators[0].Level < 1)
        {
          GeneratorsController.Instance.Generators[0].OnLevelChange += Generator0_OnLevelChange;
        }
        else
        {
          Clean();
        }
      }
      else
      {
        Clean();
      }
    }
  }
}
