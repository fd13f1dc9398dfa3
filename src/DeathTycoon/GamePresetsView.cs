/*
 * Lazily creates GamePresetsScreen from a Resources prefab under this transform, adds it to
 * ViewManager when shown, and removes and destroys it on hide. OnShow and OnHide listeners are
 * stored here and forwarded to the screen. A new screen receives the stored listeners, and later
 * additions or removals also reach the current screen. HideStart removes the screen from
 * ViewManager, then HideEnd destroys it.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GamePresetsView : BetterBehaviour
    {
        private GamePresetsScreen _screen;

        private GamePresetsScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    // The prefab is loaded by the type's name.
                    var screenBase = Resources.Load<GamePresetsScreen>(nameof(GamePresetsScreen));
                    _screen = Instantiate(screenBase, Transform);
                    _screen.Setup(this);
                    // Attaches the listeners stored so far; later ones arrive through the event
                    // accessors.
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        private event System.Action _onShow;
        public event System.Action OnShow
        {
            add
            {
                this._onShow += value;
                // Uses the field, not the property, so subscribing never creates the screen;
                // Unity's bool check also skips a destroyed screen.
                if (_screen)
                {
                    _screen.OnShow += value;
                }
            }
            remove
            {
                this._onShow -= value;
                if (_screen)
                {
                    _screen.OnShow -= value;
                }
            }
        }
        private event System.Action _onHide;
        public event System.Action OnHide
        {
            add
            {
                this._onHide += value;
                if (_screen)
                {
                    _screen.OnHide += value;
                }
            }
            remove
            {
                this._onHide -= value;
                if (_screen)
                {
                    _screen.OnHide -= value;
                }
            }
        }

        public GamePresetsScreen Show()
        {
            // Registered with ViewManager only when Show reports true.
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

        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            // Cleared so the next Show builds a new screen.
            _screen = null;
        }
    }
}
