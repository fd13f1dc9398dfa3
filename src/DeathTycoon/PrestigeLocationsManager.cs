/*
 * Maps the total prestige count onto a list of locations, each needing a number of prestiges to
 * complete. SetPrestigeValues walks the locations and subtracts each completed location's
 * requirement until the remainder falls short, which gives the current location index and the
 * stars earned there. The index starts at -1, and the properties call Init while it is still
 * negative, so the values are computed on first read. Setup must have supplied the module context
 * first, because the count comes from its Prestige controller.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Prestige locations manager
    /// </summary>
    public class PrestigeLocationsManager : MonoBehaviour
    {
        [SerializeField] private Location[] _locations = null;

        private PrestigeLocationsModule _context = null;

        private int _currentLocationPrestiges = 0;
        /// <summary>
        /// -1 means the values have not been computed yet.
        /// </summary>
        private int _currentLocationIndex = -1;

        #region PublicProperties
        public Location[] Locations
        {
            get
            {
                return _locations;
            }
        }

        public int CurrentLocationIndex
        {
            get
            {
                if (_currentLocationIndex < 0)
                {
                    Init();
                }

                return _currentLocationIndex;
            }
        }

        public int CurrentLocationStars
        {
            get
            {
                if (_currentLocationIndex < 0)
                {
                    Init();
                }

                return _currentLocationPrestiges;
            }
        }

        /// <summary>
        /// Goes through CurrentLocationIndex so it also triggers Init; it returns null if the index
        /// is still negative afterwards.
        /// </summary>
        public Location CurrentLocation
        {
            get
            {
                if (CurrentLocationIndex < 0)
                {
                    return null;
                }

                return _locations[CurrentLocationIndex];
            }
        }
        #endregion

        /// <summary>
        /// With requirements 3, 3, 3 and 7 prestiges: 7 is not below 3 so it becomes 4, then 4
        /// becomes 1, and 1 is below 3 at index 2, giving index 2 with 1 star. With 12 prestiges
        /// the last location is reached at index 2 and the stars are capped at its requirement of
        /// 3.
        /// </summary>
        private void SetPrestigeValues()
        {
            // A negative count leaves the previous values in place, so the index can stay at -1.
            if(_context.Prestige.Controller.PrestigesCount >= 0)
            {
                _currentLocationPrestiges = _context.Prestige.Controller.PrestigesCount;
                int maxWonders = _locations.Length - 1;
                for (int i = 0; i < _locations.Length; i++)
                {
                    if (_currentLocationPrestiges < _locations[i].PrestigesToComplete)
                    {
                        _currentLocationIndex = i;
                        break;
                    }
                    else if (i == maxWonders)
                    {
                        _currentLocationIndex = i;
                        _currentLocationPrestiges = _locations[i].PrestigesToComplete;
                        break;
                    }
                    else
                    {
                        _currentLocationPrestiges -= _locations[i].PrestigesToComplete;
                    }
                }
            }
        }

        public void Setup(PrestigeLocationsModule context)
        {
            _context = context;
        }

        /// <summary>
        /// Recomputes from the current count. Call it again after the count changes, because the
        /// properties call it only while the index is negative.
        /// </summary>
        public void Init()
        {
            SetPrestigeValues();
        }

        /// <summary>
        /// The index is not checked and must lie within Locations.
        /// </summary>
        public Location GetLocation(int locationIndex)
        {
            return _locations[locationIndex];
        }
    }
}
