using UnityEngine;
using UnityEngine.UI.Extensions;

namespace com.RalleVel.GameFramework.Demo
{
    public class ImprovesView : Singleton<ImprovesView>, IView
    {
        [SerializeField] private RectTransform _improvesPanel;
        [SerializeField] private RectTransform _improvesPanelsContent;

        [SerializeField] private ImprovePanel _improvePanelPrefab;

        private bool _isVisible;

        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                _improvesPanel.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _improvesPanel.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            com.RalleVel.GameFramework.IdleGenerators.Improves.ImproveGeneratorsProgression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementCreated;
        }

        public void Initialize()
        {
            // One panel is created per current improvement. Later ones are added through the
            // event.
            for (int i = 0; i < com.RalleVel.GameFramework.IdleGenerators.Improves.ImproveGeneratorsProgression.Instance.CurrentImprovements.Length; i++)
            {
                var panel= Instantiate(_improvePanelPrefab, _improvesPanelsContent);
                panel.Initialize(com.RalleVel.GameFramework.IdleGenerators.Improves.ImproveGeneratorsProgression.Instance.CurrentImprovements[i]);
            }

            com.RalleVel.GameFramework.IdleGenerators.Improves.ImproveGeneratorsProgression.OnImprovementApplied += ImproveGeneratorsProgression_OnImprovementCreated;
        }

        /// <summary>
        /// Only the second argument gets a new panel. The applied improvement's panel removes
        /// itself.
        /// </summary>
        private void ImproveGeneratorsProgression_OnImprovementCreated(
            com.RalleVel.GameFramework.IdleGenerators.Improves.Improve improve,
            com.RalleVel.GameFramework.IdleGenerators.Improves.Improve createdImprove)
        {
            var panel = Instantiate(_improvePanelPrefab, _improvesPanelsContent);
            panel.Initialize(createdImprove);
        }
    }
}
