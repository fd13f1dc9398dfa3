/*
 * Lists improvement panels inside a container that Show and Hide toggle. Initialize creates one
 * ImprovePanel per current improvement of the improve-generators progression, then subscribes to
 * its applied event. That event's handler adds a panel for the second improvement the event
 * passes, and OnDestroy removes the subscription if the module still exists. Together with
 * ImprovePanel destroying itself when its own improvement is applied, the list follows
 * applications without being rebuilt.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace com.RalleVel.GameFramework.Demo
{
    public class ImprovesView : DeathTycoon.ScreenBehaviour
    {
        public override event System.Action OnShow;
        public override event System.Action OnHide;

        [SerializeField] private RectTransform _improvesPanel;
        [SerializeField] private RectTransform _improvesPanelsContent;

        [SerializeField] private ImprovePanel _improvePanelPrefab;

        /// <summary>
        /// Starts false, so the first Show activates the panel and a Hide before any Show does
        /// nothing.
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// Returns true only when the call changed the state; a second Show in a row returns false.
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                _improvesPanel.gameObject.SetActive(true);
                return true;
            }
            return false;
        }

        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _improvesPanel.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            if (FindObjectOfType<com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsModule>() != null)
            {
                FindObjectOfType<com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsModule>().Progression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementCreated;
            }
        }

        public void Initialize()
        {
            for (int i = 0; i < FindObjectOfType<com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsModule>().Progression.CurrentImprovements.Length; i++)
            {
                var panel= Instantiate(_improvePanelPrefab, _improvesPanelsContent);
                panel.Initialize(FindObjectOfType<com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsModule>().Progression.CurrentImprovements[i]);
            }

            FindObjectOfType<com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsModule>().Progression.OnImprovementApplied += ImproveGeneratorsProgression_OnImprovementCreated;
        }

        /// <summary>
        /// The first argument is ignored; only createdImprove gets a panel.
        /// </summary>
        private void ImproveGeneratorsProgression_OnImprovementCreated(
            com.RalleVel.GameFramework.Generators.Improves.Improve improve,
            com.RalleVel.GameFramework.Generators.Improves.Improve createdImprove)
        {
            var panel = Instantiate(_improvePanelPrefab, _improvesPanelsContent);
            panel.Initialize(createdImprove);
        }
    }
}
