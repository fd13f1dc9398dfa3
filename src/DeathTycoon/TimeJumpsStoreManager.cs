/*
 * Holds the time jumps assigned in the inspector and exposes that array through TimeJumps.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TimeJumpsStoreManager : MonoBehaviour
    {
        [SerializeField]
        private TimeJump[]              _timeJumps;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROPERTIES
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public TimeJump[] TimeJumps
        {
            // Returns the serialized array itself, not a copy, so changes through it change this
            // manager's list.
            get { return _timeJumps; }
        }
    }
}
