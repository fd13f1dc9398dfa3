namespace com.RalleVel.DeathTycoon
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Manages all the Game's screens, controlling what is shown and what not.
    /// </summary>
    public class ViewManager : BetterBehaviour
    {
        #region [Enumerators]

        /// <summary>
        /// All possible game screens are below.
        /// </summary>
        public enum EScreen
        {
            shop_items,
            shop_gems,
            recipes,
            deck,
            business,
            boxing_bag,
            drum,
            business_goals,
            map,
            expansion,
            daily_missions,
            stats,
            notifications,
        }
        #endregion

        /// <summary>
        /// The current screen showing.
        /// </summary>
        private static EScreen _currentScreen = EScreen.business;

        /// <summary>
        /// All the screens currently being shown.
        /// </summary>
        private static List<ScreenBehaviour> _currentScreens = new List<ScreenBehaviour>();

        /// <summary>
        /// It gets the current screen showing.
        /// </summary>
        public static EScreen CurrentScreen
        {
            get
            {
               return ViewManager._currentScreen;
            }
            private set
            {
                // Only a real change fires the event, and it fires before the field is assigned,
                // so handlers get the new screen while CurrentScreen still returns the old one.
                if (value != ViewManager._currentScreen)
                {
                    if (ViewManager.OnScreenBeforeChange != null)
                    {
                        ViewManager.OnScreenBeforeChange(value);
                    }
                    ViewManager._currentScreen = value;
                }
            }
        }

        /// <summary>
        /// It gets all the screens currently being shown.
        /// </summary>
        public static List<ScreenBehaviour> CurrentScreens => ViewManager._currentScreens;

        /// <summary>
        /// Before changing the current screen.
        /// </summary>
        public static event Action<EScreen> OnScreenBeforeChange;

        private void OnDestroy()
        {
            // The list is static and outlives this component, so it is emptied here to drop views
            // from the scene being torn down; CurrentScreen keeps its value.
            ViewManager.CurrentScreens.Clear();
        }

        #region [STATIC METHODS]

        /// <summary>
        /// This method changes the current screen given.
        /// </summary>
        /// <param name="screen"></param>
        public static void ChangeScreen(EScreen screen)
        {
            ViewManager.CurrentScreen = screen;
        }

        /// <summary>
        /// This method triggers a screen.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="screen"></param>
        public static void Add(ScreenBehaviour view, EScreen screen)
        {
            ViewManager.CurrentScreens.Add(view);
            // The view is added before the screen changes, so OnScreenBeforeChange handlers
            // already find it in CurrentScreens.
            ViewManager.CurrentScreen = screen;
        }

        /// <summary>
        /// This method triggers a screen with no gameview change.
        /// </summary>
        /// <param name="view"></param>
        public static void Add(ScreenBehaviour view)
        {
            ViewManager.CurrentScreens.Add(view);
        }

        /// <summary>
        /// It removes the given screen from the current screens list.
        /// </summary>
        /// <param name="view"></param>
        public static void Remove(ScreenBehaviour view)
        {
            ViewManager.CurrentScreens.Remove(view);

            // Closing the last open view falls back to business, the same default the field starts
            // with. Removing a view that was never added still runs this check.
            if (ViewManager.CurrentScreens.Count == 0)
            {
                ViewManager.CurrentScreen = EScreen.business;
            }
        }

        /// <summary>
        /// This method hides all the screens.
        /// </summary>
        public static void HideAll()
        {
            // Walks backwards so the loop stays valid if Hide removes the view from this list.
            int i = ViewManager.CurrentScreens.Count - 1;
            while (i >= 0)
            {
                ViewManager.CurrentScreens[i].Hide();
                i--;
            }

            // Business is set even if some views are still in the list after hiding.
            ViewManager.CurrentScreen = EScreen.business;
        }
        #endregion
    }
}
