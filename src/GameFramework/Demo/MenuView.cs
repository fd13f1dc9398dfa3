/*
 * Toggles one menu container between the upgrades, improves and meta panels. Choosing the panel
 * already shown hides the container; choosing another hides the old panel and shows the new one
 * inside it.
 */
using UnityEngine;

using com.RalleVel.GameFramework.Demo;

namespace com.RalleVel.GameFramework.Demo
{
    public class MenuView : Singleton<MenuView>
    {
        [SerializeField] private RectTransform _menuPanel;

        private IView _currentPanel;

        private bool _isVisible = false;

        public void SwitchUpgradeView()
        {
            SwitchPanelView(UpgradesView.Instance);
        }

        public void SwitchImprovesView()
        {
            SwitchPanelView(ImprovesView.Instance);
        }

        public void SwitchMetaView()
        {
            SwitchPanelView(MetaView.Instance);
        }

        private void SwitchPanelView(IView panel)
        {
            // A second press on the shown panel's button closes the menu, while a press while
            // hidden reopens the panel, even the same one.
            if(_isVisible && _currentPanel == panel)
            {
                Hide();
            }
            else
            {
                Show(panel);
            }
        }

        private void Show(IView view)
        {
            if(_currentPanel != null)
            {
                _currentPanel.Hide();
            }
            _currentPanel = view;
            _currentPanel.Show();

            if(!_isVisible)
            {
                _isVisible = true;
                _menuPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Only deactivates the container; _currentPanel stays remembered, so the next Show still
        /// hides it before switching.
        /// </summary>
        public void Hide()
        {
            if(_isVisible)
            {
                _isVisible = false;
                _menuPanel.gameObject.SetActive(false);
            }
        }
    }
}
