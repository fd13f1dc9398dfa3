/*
 * Benchmark component that joins the shared UpdateManager list in Start. From then on it gets its
 * counter increment through OnUpdate instead of its own Update.
 */
using UnityEngine;

namespace com.RalleVel
{
    public class UpdateManagerBenchmark : MonoBehaviour, IUpdatable
    {
        public UpdateNodeInfo UpdateNode { get { return _updateNode; } set { _updateNode = value; } }

        [SerializeField]
        int i;

        private UpdateNodeInfo _updateNode;

        void Start()
        {
            Singleton<UpdateManager>.Instance.Add(this);
        }

        public void OnUpdate()
        {
            i++;
        }
    }
}
