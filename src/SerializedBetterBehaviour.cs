namespace com.RalleVel
{
    using Sirenix.OdinInspector;
    using UnityEngine;

    /// <summary>
    /// Abstract class with base properties to be inherited by it's subclasses.
    /// </summary>
    public abstract class SerializedBetterBehaviour : SerializedMonoBehaviour
    {
        /// <summary>
        /// This variable states the UnityEngine.Transform cached component.
        /// </summary>
        private Transform _transform = null;

        /// <summary>
        /// This variable states the UnityEngine.RectTransform cached component.
        /// </summary>
        private RectTransform _rectTransform = null;

        /// <summary>
        /// UnityEngine.Transform cached component's custom getter method.
        /// </summary>
        public new Transform Transform
        {
            // Unlike BetterBehaviour, this getter never reuses a cached RectTransform.
            get
            {
                if (this._transform == null)
                {
                    this._transform = this.GetComponent<Transform>();
                }

                return this._transform;
            }
        }

        /// <summary>
        /// UnityEngine.RectTransform cached component's custom getter method.
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                // Once Transform has been read, every call recasts it, and the cast throws when
                // the object has no RectTransform.
                if (this._transform != null)
                {
                    this._rectTransform = (RectTransform)this._transform;
                }
                else if (this._rectTransform == null)
                {
                    this._rectTransform = this.GetComponent<RectTransform>();
                }

                return this._rectTransform;
            }
        }
    }
}
