using System;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// Tracks one condition: Progress out of CompleteValue, OnComplete once it is met.
    /// </summary>
    public interface IConditionController
    {
        /// <summary>
        /// Text for the player; null when the condition has none.
        /// </summary>
        string Description { get; }
        double CompleteValue { get; }
        double Progress { get; }

        event Action<IConditionController> OnProgress;
        event Action<IConditionController> OnComplete;

        bool Check();
        void Reset();
        void Dispose();
    }
}
