/*
 * Owns the life of the ObjectivesScreen. The screen is created on demand from the
 * "ObjectivesScreen" Resources prefab, opened with camera dragging locked and registered with
 * ViewManager, and destroyed once its hide animation ends. OnShow and OnHide handlers are stored
 * here and attached to whichever screen instance exists, so subscribers survive the screen being
 * destroyed and created again.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivesView : BetterBehaviour
    {
        [SerializeField, BoxGroup("Modules Dependencies")]
        private ObjectivesModule _objectivesModule;
        [SerializeField, BoxGroup("Views Dependencies")]
        private OpenCardsPacksView _openCardsPacksView;
        [SerializeField, BoxGroup("Views Dependencies")]
        private GeneratorsView _generatorsView;
        [SerializeField, BoxGroup("Views Dependencies")]
        private EconomyView _economyView;
        [SerializeField, BoxGroup("UI")]
        private VerticalDraggableCamera _cameraDrag;

        /// <summary>
        /// Null while no screen exists. HideEnd sets it back to null.
        /// </summary>
        private ObjectivesScreen _screen;

        /// <summary>
        /// Loads and sets up the screen only when none exists, and subscribes the stored handlers
        /// to it then.
        /// </summary>
        public ObjectivesScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    ObjectivesScreen prefab = Resources.Load<ObjectivesScreen>("ObjectivesScreen");
                    _screen = Instantiate(prefab, Transform);
                    _screen.Setup(this);

                    // Attaches the stored handlers to each new instance. Because of this,
                    // subscribers never need to subscribe again after a screen is destroyed.
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }
                                
                return _screen;
            }
        }

        public ObjectivesModule ObjectivesModule => _objectivesModule;
        public OpenCardsPacksView OpenCardsPacksView => _openCardsPacksView;
        public GeneratorsView GeneratorsView => _generatorsView;
        public EconomyView EconomyView => _economyView;
        public VerticalDraggableCamera CameraDrag => _cameraDrag;

        private event System.Action _onShow;
        /// <summary>
        /// Updates the stored delegate and also the live screen if one exists. A handler added
        /// while a screen is open is therefore attached to it now, and to later screens through
        /// _onShow.
        /// </summary>
        public event System.Action OnShow
        {
            add
            {
                _onShow += value;
                if (_screen != null)
                    _screen.OnShow += value;
            }

            remove
            {
                _onShow -= value;
                if (_screen != null)
                    _screen.OnShow -= value;
            }
        }

        private event System.Action _onHide;
        public event System.Action OnHide
        {
            add
            {
                _onHide += value;
                if(_screen != null)
                    _screen.OnHide += value;
            }

            remove
            {
                _onHide -= value;
                if(_screen != null)
                    _screen.OnHide -= value;
            }
        }

        public ObjectivesScreen Show()
        {
            // Reading Screen creates the screen if needed. The camera lock and ViewManager
            // registration happen only when Show returns true, that is, when the screen was
            // hidden.
            if(Screen.Show() == true)
            {
                _cameraDrag.MovementLocked = true;
                ViewManager.Add(_screen, ViewManager.EScreen.business_goals);
            }

            // Returns the screen even when it was already visible.
            return _screen;
        }

        /// <summary>
        /// The screen calls this when hiding begins, so the screen is unregistered before its
        /// closing animation plays.
        /// </summary>
        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// The screen calls this after its closing tween. Nulling _screen makes the next Screen
        /// read build a fresh instance, and camera dragging is unlocked last.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;

            _cameraDrag.MovementLocked = false;
        }
    }
}
