using System;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// A module that runs one tutorial and remembers, through its own save data, once it is done.
    /// </summary>
    public abstract class TutorialModule : Module
    {
        protected bool _isCompleted;

        #region Properties
        public bool IsCompleted { get { return _isCompleted; } }
        #endregion

        #region Events
        public abstract event Action OnComplete;
        #endregion

        #region Methods
        public abstract void Complete();

        /// <summary>
        /// Removes the tutorial's components once it is complete.
        /// </summary>
        protected abstract void Dispose();
        #endregion
    }
}
