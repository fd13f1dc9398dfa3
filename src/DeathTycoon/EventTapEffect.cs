/*
 * Base type letting each tap event play its own effect at a tap position.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public abstract class EventTapEffect : BetterBehaviour
    {
        public abstract void Play(Vector3 position);
    }
}
