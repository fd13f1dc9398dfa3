namespace com.RalleVel
{
    using UnityEngine;

    public static class ComponentExtensions
    {
        /// <summary>
        /// Shows or hides the component's whole GameObject.
        /// </summary>
        public static void ChangeActive(this Component component, bool active)
        {
            component.gameObject.SetActive(active);
        }
    }
}
