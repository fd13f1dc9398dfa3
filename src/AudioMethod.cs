using System;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Every member is a plain string, and nothing in this class checks that the names refer to
    /// anything.
    /// </summary>
    public class AudioMethod : Attribute
    {
        #region [PROPERTIES]

        public string MethodName { get; set; }

        /// <summary>
        /// If null then is simply played on method execution otherwise when this method returns true
        /// </summary>
        public string PlayCondition { get; set; }

        public string AudioSource { get; set; }

        public string Behaviour { get; set; }

        public string ConditionalBehaviour { get; set; }
        #endregion
    }
}
