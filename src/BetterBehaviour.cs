namespace com.RalleVel
{
    using UnityEngine;

    /// <summary>
    /// Abstract class with base properties to be inherited by it's subclasses.
    /// </summary>
    public abstract class BetterBehaviour : MonoBehaviour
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
            get
            {
                // Whichever of Transform or RectTransform is read first seeds the other, since a
                // RectTransform is also a Transform.
                if (this._transform == null)
                {
                    if (this._rectTransform != null)
                    {
                        this._transform = this._rectTransform;
                    }
                    else
                    {
                        this._transform = this.transform;
                    }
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
                if (this._rectTransform == null)
                {
                    if (this._transform != null)
                    {
                        // Once Transform is cached, this cast throws on objects with a plain
                        // Transform; GetComponent below would return null instead.
                        this._rectTransform = (RectTransform)this._transform;
                    }
                    else
                    {
                        this._rectTransform = this.GetComponent<RectTransform>();
                    }
                }

                return this._rectTransform;
            }
        }
    }
}
