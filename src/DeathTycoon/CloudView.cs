/*
 * Owns the lazily created CloudScreen and the loading view it uses. The Screen property loads the
 * CloudScreen prefab from Resources on first use, parents it under this object, calls Setup and
 * attaches the stored OnShow/OnHide subscribers. Show registers the screen with ViewManager only
 * when it actually became visible. While hiding, the screen calls HideStart and HideEnd, which
 * unregister it, destroy it and clear the reference, so the next Show builds a fresh instance.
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
    public class CloudView : BetterBehaviour
    {
        /// <summary>
        /// Shared with CloudScreen, which shows and hides it around saving and loading.
        /// </summary>
        [SerializeField] private LoadingView _loadingView = null;

        private CloudScreen _screen = null;

        /// <summary>
        /// The stored _onShow/_onHide subscribers are attached here because every new instance
        /// starts with none.
        /// </summary>
        private CloudScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    CloudScreen prefab = Resources.Load<CloudScreen>("CloudScreen");
                    _screen = Instantiate(prefab, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        public LoadingView LoadingView
        {
            get
            {
                return _loadingView;
            }
        }

        /// <summary>
        /// These keep subscribers across screen instances, since each screen is destroyed when it
        /// hides.
        /// </summary>
        private event Action _onShow = null;
        private event Action _onHide = null;

        /// <summary>
        /// Adds the handler to the stored list and, if a screen exists now, to that screen too; a
        /// screen created later receives the stored list in Screen.
        /// </summary>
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
        
        public CloudScreen Show()
        {
            if (Screen.Show())
            {
                ViewManager.Add(_screen);

            }

            // Returns the screen whether it was just shown or was already open.
            return _screen;
        }

        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Must follow HideStart; afterwards _screen stays null until Screen is read again.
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
