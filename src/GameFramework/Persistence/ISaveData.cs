namespace com.RalleVel.GameFramework.Persistence
{
    /// <summary>
    /// Save data of one module; Fill copies the module's current state into it before a save.
    /// </summary>
    public interface ISaveData<TModule>
    {
        void Fill(TModule context);
    }
}
