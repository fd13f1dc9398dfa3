using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// The game's own button. Enabled is its look and use together (a disabled button shows
    /// greyed and takes no taps); Interactable only turns the taps off, for tutorials and
    /// countdowns. The press scaling acts on the rescale object.
    /// </summary>
    public class Button : BetterBehaviour
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private RectTransform _rescaleObject;

        #region Properties
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }
        public bool Interactable { get { return _interactable; } set { _interactable = value; } }
        #endregion

        #region Methods
        public void ChangeRescaleObject(RectTransform rescaleObject)
        {
            _rescaleObject = rescaleObject;
        }
        #endregion
    }
}
