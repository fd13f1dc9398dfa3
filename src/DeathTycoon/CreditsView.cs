/*
 * Creates the credits screen from the Resources prefab when it is first needed and destroys it on
 * hide, so each opening gets a fresh instance. Subscribers to OnShow and OnHide are kept in
 * private events and copied onto each new screen, and they are also added directly to a screen
 * that already exists. Show adds the screen to ViewManager only when it was not visible before;
 * HideStart removes it and HideEnd destroys it.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.Advertisements;
using com.RalleVel.GameFramework.Economy;
using System.Collections.Generic;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
    public class CreditsView : BetterBehaviour
    {
        /// <summary>
        /// Null while no credits screen exists.
        /// </summary>
        private CreditsScreen _screen = null;

        /// <summary>
        /// Reading this property creates the screen, so other members read _screen directly when
        /// they must not create one.
        /// </summary>
        private CreditsScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    CreditsScreen prefab = Resources.Load<CreditsScreen>("CreditsScreen");
                    _screen = Instantiate(prefab, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        private event Action _onShow = null;
        private event Action _onHide = null;

        public event Action OnShow
        {
            add
            {
                _onShow += value;

                if (_screen != null)
                {
                    _screen.OnShow += value;
                }
            }
            remove
            {
                _onShow -= value;

                if (_screen != null)
                {
                    _screen.OnShow -= value;
                }
            }
        }

        public event Action OnHide
        {
            add
            {
                _onHide += value;

                if (_screen != null)
                {
                    _screen.OnHide += value;
                }
            }
            remove
            {
                _onHide -= value;

                if (_screen != null)
                {
                    _screen.OnHide -= value;
                }
            }
        }
        
        /// <summary>
        /// Returns the current screen whether it was just shown or was already open.
        /// </summary>
        public CreditsScreen Show()
        {
            if (Screen.Show())
            {
                ViewManager.Add(_screen);
            }

            return _screen;
        }

        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Clearing the field makes the next Screen read load the prefab again.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;
        }
        #region ProtectedMethods
        #endregion
    }
}
