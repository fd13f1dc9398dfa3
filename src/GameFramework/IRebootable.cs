namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// State that a prestige sets back to its starting point.
    /// </summary>
    public interface IRebootable
    {
        void Reboot();
    }
}
