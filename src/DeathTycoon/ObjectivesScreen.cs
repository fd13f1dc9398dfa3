/*
 * Shows and hides an objectives panel with one tab button per entry of the context controller's
 * GeneratorObjectives. Setup must run first, because it builds the tab buttons that Show and
 * SelectTab index into. Show selects tab 0, fades in a dark overlay and grows the panel open, and
 * shows the close button only once that tween completes. Hide calls the context's HideStart at
 * once. After the closing tween it destroys every panel in ObjectivePanels, empties the list, and
 * calls HideEnd and then OnHide. _isVisible makes a repeated Show or Hide do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivesScreen : ScreenBehaviour
    {
        [SerializeField]
        private Image _overlayImage;
        [SerializeField, BoxGroup("Objectives Panel")]
        private RectTransform _objectivesPanel;
        [SerializeField, BoxGroup("Objectives Panel")]
        private Button _closeButton;
        [SerializeField, BoxGroup("Objectives Panel")]
        private GeneratorObjectivesPanel _generatorObjectivesPanel;
        [SerializeField, BoxGroup("Objectives Panel")]
        private ObjectivePanel _objectivePanelPrefab;
        [SerializeField, BoxGroup("Tab Navigation")]
        private RectTransform _generatorObjectivesButtonsContainer;
        [SerializeField, BoxGroup("Tab Navigation")]
        private GeneratorObjectivesButton _generatorObjectivesButtonPrefab;

        private ObjectivesView _context;
        private bool _isVisible;
        private GeneratorObjectivesButton[] _tabButtons;
        private GeneratorObjectivesButton _currentButton;

        private List<ObjectivePanel> _objectivePanels;
        public ObjectivesView Context => _context;
        public ObjectivePanel ObjectivePanelPrefab => _objectivePanelPrefab;

        /// <summary>
        /// Created on first read, so the getter never returns null. Hide destroys each panel listed
        /// here and then clears the list.
        /// </summary>
        public List<ObjectivePanel> ObjectivePanels
        {
            get
            {
                if (_objectivePanels == null)
                {
                    _objectivePanels = new List<ObjectivePanel>();                    
                }

                return _objectivePanels;
            }
        }

        public override event System.Action OnShow;
        public override event System.Action OnHide;

        public void Setup(ObjectivesView context)
        {
            _context = context;

            // The array has one slot per generator-objectives entry, and slot i holds that entry's
            // button. SelectTab relies on this to use a single index into both _tabButtons and
            // GeneratorObjectives.
            _tabButtons = new GeneratorObjectivesButton[_context.ObjectivesModule.Controller.GeneratorObjectives.Length];

            for (int i = 0; i < _context.ObjectivesModule.Controller.GeneratorObjectives.Length; i++)
            {
                GeneratorObjectivesController item = _context.ObjectivesModule.Controller.GeneratorObjectives[i];
                GeneratorObjectivesButton btn = Instantiate(_generatorObjectivesButtonPrefab, _generatorObjectivesButtonsContainer);

                // i is the same tab index that SelectTab later receives for this entry.
                btn.Initialize(this, item, i);

                _tabButtons[i] = btn;
            }
        }

        /// <summary>
        /// Returns true only when the screen was hidden and is now opening. ObjectivesView uses
        /// this result to lock the camera and register with ViewManager once per opening.
        /// </summary>
        public override bool Show()
        {
            if (_isVisible == false)
            {
                _isVisible = true;

                GameAudioController.Instance.PlayGenericButtonSound();

                // Needs at least one tab button. With zero GeneratorObjectives, indexing
                // _tabButtons[0] throws.
                SelectTab(0);

                // The close button is hidden and scaled to zero here so it can pop in from nothing
                // after the panel tween completes.
                _closeButton.gameObject.SetActive(false);
                _closeButton.RectTransform.localScale = Vector3.zero;

                // The overlay starts as fully transparent black and fades to alpha 0.8 over 0.25
                // s.
                _overlayImage.color = new Color(0f, 0f, 0f, 0f);
                _overlayImage.gameObject.SetActive(true);

                _overlayImage.DOFade(0.8f, 0.25f);

                // The Y scale starts at 0 so that DOScaleY grows the panel vertically to full
                // height. OutBack overshoots briefly before settling at 1.
                _objectivesPanel.localScale = new Vector3(1f, 0.0f, 1f);
                _objectivesPanel.gameObject.SetActive(true);

                _objectivesPanel.DOScaleY(1f, 0.25f)
                    .SetEase(Ease.OutBack)
                    .OnComplete(() =>
                    {
                        _closeButton.gameObject.SetActive(true);
                        _closeButton.RectTransform.DOScale(1, 0.2f)
                            .SetEase(Ease.OutBack);
                    });

                // Fires right away, while the open tweens are still running.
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

                // HideStart runs before the tween, but HideEnd waits for it to complete. HideEnd
                // destroys this screen's GameObject, so nothing here should be touched after it.
                _context.HideStart();

                GameAudioController.Instance.PlayCloseButtonSound();

                // Join runs the panel shrink and the overlay fade at the same time, so both take
                // 0.25 s together.
                DOTween.Sequence()
                    .Append(_objectivesPanel.DOScale(0f, 0.25f))
                    .Join(_overlayImage.DOFade(0f, 0.25f))
                    .OnComplete(() =>
                    {
                        _objectivesPanel.gameObject.SetActive(false);
                        _overlayImage.gameObject.SetActive(false);                        

                        for (int i = 0; i < _objectivePanels.Count; i++)
                        {
                            Destroy(_objectivePanels[i].gameObject);
                        }

                        _objectivePanels.Clear();

                        _context.HideEnd();
                        OnHide?.Invoke();
                    });
            }
        }

        /// <summary>
        /// Deselects the previous button and selects the new one. It then refills the one shared
        /// _generatorObjectivesPanel with the matching controller. The tab sound also plays when
        /// Show selects tab 0.
        /// </summary>
        public void SelectTab(int tabIndex)
        {
            GameAudioController.Instance.PlayTabButtonSound();

            if (_currentButton != null)
            {
                _currentButton.Deselect();
            }

            _currentButton = _tabButtons[tabIndex];
            _currentButton.Select();

            _generatorObjectivesPanel.Setup(this, _context.ObjectivesModule.Controller.GeneratorObjectives[tabIndex]);
        }
    }
}
