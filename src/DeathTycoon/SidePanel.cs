/*
 * Reveals the four side-panel buttons once their unlock conditions hold, and opens the matching
 * views on request. Setup waits for ModulesManager to finish loading. Each button then either
 * shows at once, when it has no condition or its condition already passes, or subscribes to the
 * condition's completion. A condition controller is disposed and its field cleared as soon as its
 * button unlocks, and the side panel container becomes active with the first unlocked button. The
 * three unlock events pass false when the button was already unlocked at setup and true when it
 * unlocked during play.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon {
    public class SidePanel : SerializedBetterBehaviour
    {
        [BoxGroup("Dependencies")]
        [SerializeField] private ModulesManager _modulesManager;
        [BoxGroup("Dependencies")]
        [SerializeField] private PrestigeView _prestigeView;
        [BoxGroup("Dependencies")]
        [SerializeField] private ExpandGeneratorsView _expansionsView;
        [BoxGroup("Dependencies")]
        [SerializeField] private ObjectivesView _objectivesView;
        [BoxGroup("Dependencies")]
        [SerializeField] private DailyMissionsView _dailyMissionsView;

        /// <summary>
        /// The buttons and the side panel are only ever activated in this class, never hidden
        /// again.
        /// </summary>
        [BoxGroup("UI")]
        [SerializeField] private RectTransform _sidePanel;
        [BoxGroup("UI")]
        [SerializeField] private Button _prestigeButton;
        [BoxGroup("UI")]
        [SerializeField] private Button _expansionRewardsButton;
        [BoxGroup("UI")]
        [SerializeField] private Button _objectivesButton;
        [BoxGroup("UI")]
        [SerializeField] private Button _dailyMissionsButton;

        /// <summary>
        /// A condition left empty means its button shows as soon as setup runs.
        /// </summary>
        [BoxGroup("Unlock Conditions")]
        [SerializeField] private ICondition _prestigeButtonUnlockCondition;
        [BoxGroup("Unlock Conditions")]
        [SerializeField] private ICondition _expansionRewardsButtonUnlockCondition;
        [BoxGroup("Unlock Conditions")]
        [SerializeField] private ICondition _objectivesButtonUnlockCondition;
        [BoxGroup("Unlock Conditions")]
        [SerializeField] private ICondition _dailyMissionsButtonUnlockCondition;

        /// <summary>
        /// For buttons unlocked at setup, these events are raised synchronously inside Start or the
        /// load callback. Listeners must subscribe before then to see the false case.
        /// </summary>
        public event Action<bool> OnExpansionRewardsUnlocked;
        public event Action<bool> OnObjectivesUnlocked;
        public event Action<bool> OnDailyMissionsUnlocked;

        /// <summary>
        /// Init needs loaded modules, because every condition controller is built from
        /// ModulesManager. While loading is still running, setup waits for OnLoadComplete.
        /// </summary>
        private void Start()
        {
            if (_modulesManager.IsLoaded)
            {
                Init();
            }
            else
            {
                _modulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
            }
        }
        /// <summary>
        /// Buttons are processed in a fixed order, so when several are already unlocked their
        /// events fire in that order.
        /// </summary>
        private void Init()
        {
            SetPrestigeButton();
            SetExpansionRewardsButton();
            SetObjectivesButton();
            SetDailyMissionsButton();
        }

        /// <summary>
        /// All four Set methods follow this pattern. A null condition means the button is always
        /// unlocked. Otherwise a controller is obtained from the condition for ModulesManager: if
        /// Check passes, it is disposed at once; if not, it stays subscribed until its OnComplete
        /// fires. The prestige button raises no event.
        /// </summary>
        private void SetPrestigeButton()
        {
            if (_prestigeButtonUnlockCondition != null)
            {
                var unlockCondition = _prestigeButtonUnlockCondition.GetController(_modulesManager);
                if (unlockCondition.Check())
                {
                    _prestigeButton.gameObject.SetActive(true);
                    _sidePanel.gameObject.SetActive(true);

                    unlockCondition.Dispose();
                    _prestigeButtonUnlockCondition = null;
                }
                else
                {
                    // The controller is not stored. The handler receives it as its argument and
                    // disposes it.
                    unlockCondition.OnComplete += PrestigeButtonUnlockCondition_OnComplete;
                }
            }
            else
            {
                _prestigeButton.gameObject.SetActive(true);
                _sidePanel.gameObject.SetActive(true);
            }
        }
        private void SetExpansionRewardsButton()
        {
            if (_expansionRewardsButtonUnlockCondition != null)
            {
                var unlockCondition = _expansionRewardsButtonUnlockCondition.GetController(_modulesManager);
                if (unlockCondition.Check())
                {
                    _expansionRewardsButton.gameObject.SetActive(true);
                    _sidePanel.gameObject.SetActive(true);

                    unlockCondition.Dispose();
                    _expansionRewardsButtonUnlockCondition = null;

                    // false marks an unlock that already held at setup, not one that happened
                    // during play.
                    OnExpansionRewardsUnlocked?.Invoke(false);
                }
                else
                {
                    unlockCondition.OnComplete += ExpansionRewardsButtonUnlockCondition_OnComplete;
                }
            }
            else
            {
                _expansionRewardsButton.gameObject.SetActive(true);
                _sidePanel.gameObject.SetActive(true);

                OnExpansionRewardsUnlocked?.Invoke(false);
            }
        }
        private void SetObjectivesButton()
        {
            if (_objectivesButtonUnlockCondition != null)
            {
                var unlockCondition = _objectivesButtonUnlockCondition.GetController(_modulesManager);
                if (unlockCondition.Check())
                {
                    _objectivesButton.gameObject.SetActive(true);
                    _sidePanel.gameObject.SetActive(true);

                    unlockCondition.Dispose();
                    _objectivesButtonUnlockCondition = null;

                    OnObjectivesUnlocked?.Invoke(false);
                }
                else
                {
                    unlockCondition.OnComplete += ObjectivesButtonUnlockCondition_OnComplete;
                }
            }
            else
            {
                _objectivesButton.gameObject.SetActive(true);
                _sidePanel.gameObject.SetActive(true);

                OnObjectivesUnlocked?.Invoke(false);
            }
        }
        private void SetDailyMissionsButton()
        {
            if (_dailyMissionsButtonUnlockCondition != null)
            {
                var unlockCondition = _dailyMissionsButtonUnlockCondition.GetController(_modulesManager);
                if (unlockCondition.Check())
                {
                    _dailyMissionsButton.gameObject.SetActive(true);
                    _sidePanel.gameObject.SetActive(true);

                    unlockCondition.Dispose();
                    _dailyMissionsButtonUnlockCondition = null;

                    OnDailyMissionsUnlocked?.Invoke(false);
                }
                else
                {
                    unlockCondition.OnComplete += DailyMissionsButtonUnlockCondition_OnComplete;
                }
            }
            else
            {
                _dailyMissionsButton.gameObject.SetActive(true);
                _sidePanel.gameObject.SetActive(true);

                OnDailyMissionsUnlocked?.Invoke(false);
            }
        }

        /// <summary>
        /// The handler unsubscribes before calling Init, so setup runs once even if loading
        /// completes again.
        /// </summary>
        private void ModulesManager_OnLoadComplete()
        {
            _modulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;

            Init();
        }

        /// <summary>
        /// Each completion handler first unsubscribes so it runs once. It then reveals its button,
        /// disposes the controller it was given and clears the condition field.
        /// </summary>
        private void PrestigeButtonUnlockCondition_OnComplete(IConditionController unlockCondition)
        {
            unlockCondition.OnComplete -= PrestigeButtonUnlockCondition_OnComplete;

            _prestigeButton.gameObject.SetActive(true);
            _sidePanel.gameObject.SetActive(true);

            unlockCondition.Dispose();
            _prestigeButtonUnlockCondition = null;
        }
        private void ExpansionRewardsButtonUnlockCondition_OnComplete(IConditionController unlockCondition)
        {
            unlockCondition.OnComplete -= ExpansionRewardsButtonUnlockCondition_OnComplete;

            _expansionRewardsButton.gameObject.SetActive(true);
            _sidePanel.gameObject.SetActive(true);

            unlockCondition.Dispose();
            _expansionRewardsButtonUnlockCondition = null;

            // true tells listeners the unlock happened during play, unlike the false raised from
            // SetExpansionRewardsButton.
            OnExpansionRewardsUnlocked?.Invoke(true);
        }
        private void ObjectivesButtonUnlockCondition_OnComplete(IConditionController unlockCondition)
        {
            unlockCondition.OnComplete -= ObjectivesButtonUnlockCondition_OnComplete;

            _objectivesButton.gameObject.SetActive(true);
            _sidePanel.gameObject.SetActive(true);

            unlockCondition.Dispose();
            _objectivesButtonUnlockCondition = null;

            OnObjectivesUnlocked?.Invoke(true);
        }
        private void DailyMissionsButtonUnlockCondition_OnComplete(IConditionController unlockCondition)
        {
            unlockCondition.OnComplete -= DailyMissionsButtonUnlockCondition_OnComplete;

            _dailyMissionsButton.gameObject.SetActive(true);
            _sidePanel.gameObject.SetActive(true);

            unlockCondition.Dispose();
            _dailyMissionsButtonUnlockCondition = null;

            OnDailyMissionsUnlocked?.Invoke(true);
        }

        /// <summary>
        /// Each Show method opens its view directly; the button unlock state above does not gate
        /// these calls.
        /// </summary>
        public void ShowPrestige()
        {
            _prestigeView.Show();
        }
        public void ShowExpansions()
        {
            _expansionsView.Show();
        }
        public void ShowObjectives()
        {
            _objectivesView.Show();
        }
        public void ShowDailyMissions()
        {
            _dailyMissionsView.Show();
        }
    }
}
