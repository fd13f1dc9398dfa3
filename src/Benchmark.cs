/*
 * Creates a set number of GameObjects at start. Each gets either a component with its own Update
 * or one driven by the shared UpdateManager, so the two ways of per-frame updating can be
 * compared.
 */
using UnityEngine;

namespace com.RalleVel
{
    public class Benchmark : MonoBehaviour
    {
        public enum Type
        {
            MonoBehaviourUpdate,
            UpdateManager
        }

        [SerializeField]
        Type _type;

        [SerializeField]
        int _objects;

        void Start()
        {
            switch (_type)
            {
                case Type.MonoBehaviourUpdate:
                    for (int i = 0; i < _objects; i++)
                    {
                        // The type argument makes Unity add that component when the object is
                        // created. A zero or negative _objects spawns nothing.
                        new GameObject("MonoBehaviourUpdate", typeof(UpdateBenchmark));
                    }
                    break;

                case Type.UpdateManager:
                    for (int i = 0; i < _objects; i++)
                    {
                        new GameObject("UpdateManager", typeof(UpdateManagerBenchmark));
                    }
                    break;
            }
        }
    }
}
