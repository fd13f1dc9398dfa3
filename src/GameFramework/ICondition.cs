namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// A condition set in the inspector; its controller watches the game to tell when it is met.
    /// </summary>
    public interface ICondition
    {
        IConditionController GetController(ModulesManager gameManager);

        /// <summary>
        /// Restores a controller with a saved goal and progress.
        /// </summary>
        IConditionController GetController(ModulesManager gameManager, double completeValue, double progress);
    }
}
