/*
 * Owns the expansions screen. The Screen property loads and instantiates it from Resources on
 * first use, Show opens it and locks camera dragging, and HideEnd destroys it and unlocks the
 * camera, so the next access builds a fresh screen. Handlers added to OnShow and OnHide are stored
 * here and forwarded to whichever screen instance currently exists.
 */
namespace com.RalleVel.DeathTycoon
{
    using System;

    using Sirenix.OdinInspector;

    using TMPro;

    using UnityEngine;
    using UnityEngine.UI;

    public class ExpandGeneratorsView : BetterBehaviour
    {
        [SerializeField, BoxGroup("Modules Dependencies")]
        private ExpandGeneratorsModule _expandGeneratorsModule;
        [SerializeField, BoxGroup("View Dependencies")]
        private EconomyView _economyView;
        [SerializeField, BoxGroup("UI")]
        private VerticalDraggableCamera _cameraDrag;

        private ExpandGeneratorsScreen _screen;

        /// <summary>
        /// Loads the ExpansionsScreen prefab from Resources when no screen exists and parents the
        /// copy under this view. It runs Setup and attaches the stored show and hide handlers, so
        /// subscribers added earlier also reach the new instance.
        /// </summary>
        public ExpandGeneratorsScreen Screen
        {
            get
            {
                if (this._screen == null)
                {
                    var screenPrefab = Resources.Load<ExpandGeneratorsScreen>("ExpansionsScreen");
                    this._screen = Instantiate(screenPrefab, this.Transform);
                    this._screen.Setup(this);
                    this._screen.OnShow += this._onShow;
                    this._screen.OnHide += this._onHide;
                }
                return this._screen;
            }
        }

        public ExpandGeneratorsModule ExpandGeneratorsModule
        {
            get { return this._expandGeneratorsModule; }
        }

        public EconomyView EconomyView
        {
            get { return this._economyView; }
        }

        public VerticalDraggableCamera CameraDrag
        {
            get { return this._cameraDrag; }
        }

        private event Action _onShow;
        private event Action _onHide;

        /// <summary>
        /// Stores each handler locally and attaches it to the live screen too, if one exists. The
        /// stored copy is what the Screen property reattaches after a screen is recreated.
        /// </summary>
        public event Action OnShow
        {
            add
            {
                this._onShow += value;
                if (this._screen != null)
                {
                    this._screen.OnShow += value;
                }
            }
            remove
            {
                this._onShow -= value;
                if (this._screen != null)
                {
                    this._screen.OnShow -= value;
                }
            }
        }

        public event Action OnHide
        {
            add
            {
                this._onHide += value;
                if (this._screen != null)
                {
                    this._screen.OnHide += value;
                }
            }
            remove
            {
                this._onHide -= value;
                if (this._screen != null)
                {
                    this._screen.OnHide -= value;
                }
            }
        }

        /// <summary>
        /// The camera lock and ViewManager registration happen only when the screen really goes
        /// from hidden to shown. A building opens its expansion panel in the same call.
        /// </summary>
        public ExpandGeneratorsScreen Show(ExpandGeneratorController building = null)
        {
            if (this.Screen.Show())
            {
                this._cameraDrag.MovementLocked = true;

                ViewManager.Add(this._screen, ViewManager.EScreen.expansion);

                if (building != null)
                {
                    this._screen.ShowBuildingExpansions(building);
                }
            }

            // Returns the screen even when it was already visible and nothing changed.
            return this._screen;
        }

        /// <summary>
        /// Called by the screen as its hide begins.
        /// </summary>
        public void HideStart()
        {
            ViewManager.Remove(this._screen);
        }

        /// <summary>
        /// Called when the screen's hide tween ends. Clearing the field makes the Screen property
        /// create a new instance next time.
        /// </summary>
        public void HideEnd()
        {
            Destroy(this._screen.gameObject);
            this._screen = null;
            
            this._cameraDrag.MovementLocked = false;
        }
    }
}
