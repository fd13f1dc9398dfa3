namespace com.RalleVel
{
    /// <summary>
    /// Called on every physics step by FixedUpdateManager, which keeps its list links in
    /// FixedUpdateNode.
    /// </summary>
    public interface IFixedUpdatable
    {
        FixedUpdateNodeInfo FixedUpdateNode { get; set; }

        void OnFixedUpdate();
    }
}
