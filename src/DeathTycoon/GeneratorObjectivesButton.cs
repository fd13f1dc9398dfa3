/*
 * Shows one tab button of the objectives screen for a single objectives controller. Initialize
 * stores the screen, the controller and the tab index and picks the icon, a click asks the screen
 * to select that tab, and Select and Deselect switch between the chosen and the clickable look.
 * While enabled, it listens to the controller's claim-state event and shows the notify icon
 * whenever a reward can be claimed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class GeneratorObjectivesButton : BetterBehaviour
    {
        //VARIABLES AND PROPERTIES
        [SerializeField]
        private Button _button;
        [SerializeField]
        private Image _buttonStroke;
        [SerializeField]
        private Image _generatorIcon;
        [SerializeField]
        private Image _notifyIcon;
        private ObjectivesScreen _screen;
        private GeneratorObjectivesController _generatorObjectives;
        private int _tabIndex;

        //UNITY METHODS
        private void OnDestroy()
        {
            if (_generatorObjectives != null)
                _generatorObjectives.OnCanClaimRewardChange -= GeneratorObjectives_OnCanClaimRewardChange;
        }

        private void OnDisable()
        {
            if (_generatorObjectives != null)
                _generatorObjectives.OnCanClaimRewardChange -= GeneratorObjectives_OnCanClaimRewardChange;
        }

        private void OnEnable()
        {
            // OnEnable reads _generatorObjectives, so Initialize must run before the object is
            // enabled. The icon is refreshed before subscribing so it is correct even if the claim
            // state changed while the button was disabled.
            SetNotifyIcon();
            _generatorObjectives.OnCanClaimRewardChange += GeneratorObjectives_OnCanClaimRewardChange;
        }

        //PRIVATE METHODS
        private void SetNotifyIcon()
        {
            _notifyIcon.gameObject.SetActive(_generatorObjectives.CanClaimReward);
        }

        //SIGNALS LISTENER
        private void GeneratorObjectives_OnCanClaimRewardChange(GeneratorObjectivesController generatorObjectives)
        {
            SetNotifyIcon();
        }

        //METHODS
        public void Initialize(ObjectivesScreen screen, GeneratorObjectivesController generatorObjectives, int tabIndex)
        {
            _screen = screen;
            _generatorObjectives = generatorObjectives;
            _tabIndex = tabIndex;
            // A controller with no generator is the all-generators one, so it takes the screen's
            // shared icon instead of a generator model icon.
            _generatorIcon.sprite = _generatorObjectives.Generator == null ? _screen.Context.GeneratorsView.AllGeneratorsIcon : generatorObjectives.Generator.Model.Icon;
        }

        public void OnClick()
        {
            _screen.SelectTab(_tabIndex);
        }

        public void Select()
        {
            // The selected tab's button is made non-interactive and its stroke hidden; Deselect
            // restores both.
            _button.Enabled = false;
            _buttonStroke.gameObject.SetActive(false);
        }

        public void Deselect()
        {
            _button.Enabled = true;
            _buttonStroke.gameObject.SetActive(true);
        }
    }
}
