/*
 * Maps the global reset count onto an ordered list of locations, each of which needs a set number
 * of resets to complete. The result is the current location index and the resets made within that
 * location. A negative index means nothing has been computed yet, so the getters call Initialize
 * on demand. After that, every ResetController.OnReset recomputes both values.
 */
using com.RalleVel.GameFramework;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  public class ResetLocationsManager : Singleton<ResetLocationsManager>
  {
    [SerializeField]
    private Location[] _locations;

    private int _currentLocationResets;
    /// <summary>
    /// A value of -1 marks the values as not yet computed. It stays -1 while ResetCount is negative
    /// or when _locations is empty.
    /// </summary>
    private int _currentLocationIndex = -1;

    public Location[] Locations => _locations;

    public int CurrentLocationIndex { get { if (_currentLocationIndex < 0) { Initialize(); } return _currentLocationIndex; } }
    public int CurrentLocationStars { get { if (_currentLocationIndex < 0) { Initialize(); } return _currentLocationResets; } }

    /// <summary>
    /// Returns null while the index is still negative, because the lazy Initialize leaves it at -1
    /// in those cases.
    /// </summary>
    public Location CurrentLocation { get { if (CurrentLocationIndex < 0) { return null; } return _locations[CurrentLocationIndex]; } }

    public void FreeLocationsPrefabs() 
    {
      for (int i = 0;i<_locations.Length; i++)
      {
        _locations[i].FreeLocationPrefabs();
      }
    }

    private void OnDestroy()
    {
      com.RalleVel.GameFramework.Reset.ResetController.OnReset -= ResetController_OnReset;
    }

    /// <summary>
    /// Subtracts each location's requirement in order until the remainder fits. Example with
    /// requirements {3,5,4}: ResetCount 6 gives 6-3=3, and 3&lt;5, so index 1 with 3 resets.
    /// ResetCount 20 reaches the last location with 12 left, which is clamped to index 2 with 4
    /// resets.
    /// </summary>
    private void SetResetValues()
    {
      if (Singleton<com.RalleVel.GameFramework.Reset.ResetController>.Instance.ResetCount >= 0)
      {
        _currentLocationResets = Singleton<com.RalleVel.GameFramework.Reset.ResetController>.Instance.ResetCount;

        for (int i = 0; i < _locations.Length; i++)
        {
          if (_currentLocationResets < _locations[i].ResetsToComplete)
          {
            _currentLocationIndex = i;
            break;
          }

          if (i == _locations.Length - 1)
          {
            _currentLocationIndex = i;
            _currentLocationResets = _locations[i].ResetsToComplete;
            break;
          }

          _currentLocationResets -= _locations[i].ResetsToComplete;
        }
      }
    }

    private void ResetController_OnReset()
    {
      SetResetValues();
    }

    /// <summary>
    /// The handler is only subscribed when ResetCount is valid; otherwise the index stays -1 and
    /// the next getter call tries again.
    /// </summary>
    public void Initialize()
    {
      if(Singleton<com.RalleVel.GameFramework.Reset.ResetController>.Instance.ResetCount >= 0)
      {
        SetResetValues();
        com.RalleVel.GameFramework.Reset.ResetController.OnReset += ResetController_OnReset;
      }
    }

    public Location GetLocation(int locationIndex)
    {
      return _locations[locationIndex];
    }
  }
}
