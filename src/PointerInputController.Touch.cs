using UnityEngine;

namespace com.RalleVel
{
    public partial class PointerInputController
    {
        /// <summary>
        /// Screen position of the first touch; false when no finger is down.
        /// </summary>
        public bool GetTouchScreenPosition(out Vector3 position)
        {
            if (Input.touchCount > 0)
            {
                position = Input.touches[0].position;
                return true;
            }

            position = Vector3.zero;
            return false;
        }
    }
}
