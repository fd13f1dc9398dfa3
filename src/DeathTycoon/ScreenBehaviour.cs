using System;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// A screen that can be shown and hidden, and tells when it does.
    /// </summary>
    public abstract class ScreenBehaviour : BetterBehaviour
    {
        #region Events
        public abstract event Action OnShow;
        public abstract event Action OnHide;
        #endregion

        #region Methods
        /// <summary>
        /// Returns whether the screen was shown.
        /// </summary>
        public abstract bool Show();
        public abstract void Hide();
        #endregion
    }
}
