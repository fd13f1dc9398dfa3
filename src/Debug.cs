using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Shadows UnityEngine.Debug inside this namespace. All log methods are empty, so calls to them
    /// print nothing.
    /// </summary>
    public static class Debug
    {

        #region Context

        /// <summary>
        /// Class from where current debug line is called
        /// </summary>
        public static string CurrentClass
        {
            get
            {
                var st = new System.Diagnostics.StackTrace();
                // Frame 2 is the code that read this property, since frame 0 is this getter. The
                // index is clamped so that short stacks use their outermost frame.
                var frameIndex = Mathf.Min(st.FrameCount - 1, 2);
                return frameIndex < 0 ? "NoClass" : st.GetFrame(frameIndex).GetMethod().DeclaringType.Name;
            }
        }
        #endregion

        #region Log System

        public static void Log(object format, params object[] args)
        {
        }

        public static void LogNotice(object format, params object[] args)
        {
        }

        public static void LogWarning(object format, params object[] args)
        {
        }
        public static void LogError(object format, params object[] args)
        {
        }

        /// <summary>
        /// Pauses the editor; a built game has no editor to pause.
        /// </summary>
        public static void Break()
        {
        }
        #endregion
    }
}
