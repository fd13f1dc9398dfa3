/*
 * Fills the objectives screen with the objective list of one controller. Setup writes the header
 * text and calls SetObjectives, which lays out one ObjectivePanel per objective from the screen's
 * shared pool and writes the progress line. The controller's model is unloaded at the end, so it
 * is reloaded on its next use.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GeneratorObjectivesPanel : BetterBehaviour
    {
        //VARIABLES AND PROPERTIES
        [SerializeField]
        private TMP_Text _infoText;
        [SerializeField]
        private TMP_Text _stateText;
        [SerializeField]
        private RectTransform _objectivesPanelsContainer;

        private ObjectivesScreen _screen;
        private GeneratorObjectivesController _generatorObjectives;

        //METHODS
        public void Setup(ObjectivesScreen screen, GeneratorObjectivesController generatorObjectives)
        {
            _screen = screen;
            _generatorObjectives = generatorObjectives;

            if (_generatorObjectives.Generator == null)
                _infoText.text = ScriptLocalization.Get("Objectives.AllGeneratorsInfo");
            else
                _infoText.text = string.Format(ScriptLocalization.Get("Objectives.GeneratorInfo"), _generatorObjectives.Generator.Model.Name);

            SetObjectives();
        }

        public void SetObjectives()
        {
            Objective[] objectives = _generatorObjectives.Model.Objectives;
            int count = objectives.Length;
            // Captured before the loop, so panels added below do not count as pooled ones.
            // Example: 5 objectives with 3 pooled panels reuse 3 and create 2; 2 objectives with 3
            // pooled panels reuse 2 and hide the third.
            int panelCount = _screen.ObjectivePanels.Count;
            int index = 0;

            for (; index < count; index++)
            {
                if (index < panelCount)
                {
                    ObjectivePanel panel = _screen.ObjectivePanels[index];
                    panel.Setup(_screen, objectives[index], _generatorObjectives);
                    // Pooled panels may sit in another container, so they are moved here.
                    panel.Transform.SetParent(_objectivesPanelsContainer);
                    panel.gameObject.SetActive(true);
                }
                else
                {
                    ObjectivePanel panel = Instantiate(_screen.ObjectivePanelPrefab, _objectivesPanelsContainer);
                    _screen.ObjectivePanels.Add(panel);
                    panel.Setup(_screen, objectives[index], _generatorObjectives);
                }
            }

            for (; index < panelCount; index++)
                _screen.ObjectivePanels[index].gameObject.SetActive(false);

            // A reward index past the last objective means every reward has been claimed.
            if (_generatorObjectives.CurrentRewardIndex < objectives.Length)
            {
                // The all-generators text gets the count of generators that reached the level, the
                // generator total and that required level; a single generator's text gets its
                // level and the target level.
                if (_generatorObjectives.Generator == null)
                    _stateText.text = string.Format(ScriptLocalization.Get("Objectives.AllGeneratorsState"),
                                                    _generatorObjectives.CurrentValue,
                                                    _generatorObjectives.ObjectiveValue,
                                                    _generatorObjectives.CurrentObjectiveReward.RequiredGeneratorLevel);
                else
                    _stateText.text = string.Format(ScriptLocalization.Get("Objectives.GeneratorState"), _generatorObjectives.CurrentValue, _generatorObjectives.ObjectiveValue);
            }
            else
                _stateText.text = ScriptLocalization.Get("Completed");

            _generatorObjectives.UnloadModel();
        }
    }
}
