/*
 * Upgrades panel that builds one GeneratorPanel per generator and sets how many levels the next
 * upgrade buys: 1, 10, 100 or as many as soft currency allows. In max mode it re-sends the current
 * balance to GeneratorsController on every balance change, so the affordable count follows the
 * wallet. Picking a fixed count leaves max mode.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Demo;
using com.RalleVel.GameFramework.IdleGenerators;

namespace com.RalleVel.GameFramework.Demo
{
    public class UpgradesView : Singleton<UpgradesView>, IView
    {
        [SerializeField] private RectTransform _upgradesPanel;

        [SerializeField] private Button _purchaseTapButton;

        [SerializeField] private TMP_Text _tapLevelText;

        [SerializeField] private TMP_Text _tapPowerText;

        [SerializeField] private TMP_Text _upgradeTapCostText;

        [SerializeField] private TMP_Text _nextLevelTapPowerText;

        [SerializeField] private RectTransform _generatorPanelsContent;

        [SerializeField] private GeneratorPanel _generatorPanelPrefab;

        [SerializeField] private Button _x1Button;

        [SerializeField] private Button _x10Button;

        [SerializeField] private Button _x100Button;

        public bool MaxUpgrade => _maxUpgrade;

        private bool _isVisible = false;

        /// <summary>
        /// True while max mode is on; only SetUpgradeNextLevels clears it.
        /// </summary>
        private bool _maxUpgrade = false;

        /// <summary>
        /// Removes the handler added in Initialize; the check skips this when no controller
        /// instance exists.
        /// </summary>
        private void OnDestroy()
        {
            if(EconomyController.HasInstance)
            {
                EconomyController.Instance.OnSoftCurrencyChange -= EconomyController_OnSoftCurrencyChange;        
            }
        }

        public void Initialize()
        {
            // Same sizing as the meta view: for example, 3 generators give 4*230+30 = 950.
            _generatorPanelsContent.sizeDelta = new Vector2(_generatorPanelsContent.sizeDelta.x, (GeneratorsManager.Instance.Generators.Length + 1) * 230 + 30);
            for(int i = 0; i < GeneratorsManager.Instance.Generators.Length; ++i)
            {
                var generatorPanel = Instantiate(_generatorPanelPrefab, _generatorPanelsContent);
                generatorPanel.Initialize(i);
            }

            EconomyController.Instance.OnSoftCurrencyChange += EconomyController_OnSoftCurrencyChange;        
        }

        private void EconomyController_OnSoftCurrencyChange(double softCurrencyChange)
        {
            if(_maxUpgrade)
            {
                GeneratorsController.Instance.SetNextUpgradeLevelsAsMaxLevel(EconomyController.Instance.SoftCurrency);
            }
        }

        /// <summary>
        /// Each fixed-count button disables itself and enables the other two, marking the current
        /// choice.
        /// </summary>
        public void SetUpgradeNextLevelsAs1()
        {
            _x1Button.interactable = false;
            _x10Button.interactable = true;
            _x100Button.interactable = true;
            SetUpgradeNextLevels(1);
        }

        public void SetUpgradeNextLevelsAs10()
        {
            _x1Button.interactable = true;
            _x10Button.interactable = false;
            _x100Button.interactable = true;
            SetUpgradeNextLevels(10);
        }

        public void SetUpgradeNextLevelsAs100()
        {
            _x1Button.interactable = true;
            _x10Button.interactable = true;
            _x100Button.interactable = false;
            SetUpgradeNextLevels(100);
        }

        /// <summary>
        /// Applies at once with the current balance; later balance changes reapply it through
        /// EconomyController_OnSoftCurrencyChange.
        /// </summary>
        public void SetUpgradeNextLevelsAsMax()
        {
            _maxUpgrade = true;
            GeneratorsController.Instance.SetNextUpgradeLevelsAsMaxLevel(EconomyController.Instance.SoftCurrency);
        }

        public void Show()
        {
            if(!_isVisible)
            {
                _isVisible = true;
                _upgradesPanel.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if(_isVisible)
            {
                _isVisible = false;
                _upgradesPanel.gameObject.SetActive(false);
            }
        }

        private void SetUpgradeNextLevels(uint levels)
        {
            _maxUpgrade = false;
            GeneratorsController.Instance.SetNextUpgradeLevels(levels);
        }
    }
}
