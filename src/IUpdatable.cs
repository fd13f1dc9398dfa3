namespace com.RalleVel
{
    /// <summary>
    /// Called once per frame by UpdateManager, which keeps its list links in UpdateNode.
    /// </summary>
    public interface IUpdatable
    {
        UpdateNodeInfo UpdateNode { get; set; }

        void OnUpdate();
    }
}
