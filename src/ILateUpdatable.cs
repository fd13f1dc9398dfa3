namespace com.RalleVel
{
    /// <summary>
    /// Called once per frame after the updates by LateUpdateManager, which keeps its list links in
    /// LateUpdateNode.
    /// </summary>
    public interface ILateUpdatable
    {
        LateUpdateNodeInfo LateUpdateNode { get; set; }

        void OnLateUpdate();
    }
}
