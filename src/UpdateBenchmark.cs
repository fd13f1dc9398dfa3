/*
 * Increments a counter in its own Update every frame, for the benchmark.
 */
using UnityEngine;

namespace com.RalleVel
{
    public class UpdateBenchmark : MonoBehaviour
    {
        [SerializeField]
        int i;

        void Update()
        {
            i++;
        }
    }
}
