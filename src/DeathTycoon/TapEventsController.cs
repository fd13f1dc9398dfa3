/*
 * Cycles tap events through a per-frame state machine. It picks an event by weighted random choice
 * among unlocked models, waits the model's wait time (Delaying), offers it for the timeout
 * (Active), and after StartTapEvent runs it for the event duration (Playing) before paying out and
 * picking again. Setup loads saved records into the models; Init registers unlock conditions and
 * the update hook and needs the context Setup stores. A timeout replaces the event at once unless
 * CanChangeEvent is false, in which case the change waits until it turns true. InitializeEvent
 * forces a chosen event now or after the running one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventsController : MonoBehaviour, IUpdatable
    {
        /// <summary>
        /// Idle holds while a timeout waits for CanChangeEvent or when no event could be picked;
        /// Delaying and Active count real time, Playing counts scaled time.
        /// </summary>
        public enum EState
        {
            Idle,
            Delaying,
            Active,
            Playing
        }

        [SerializeField] private TapEventModel[] _tapEvents;
        
        /// <summary>
        /// Seconds an activated event stays offered before it times out.
        /// </summary>
        [SerializeField] private float _timeout = 30f;
        
        private TapEventsModule _context;
        
        private UpdateNodeInfo _updateNode;

        /// <summary>
        /// Set when a timeout happened while changes were blocked, so CanChangeEvent can perform
        /// the change once unblocked.
        /// </summary>
        private bool _changeEvent;
        private bool _canChangeEvent = true;

        private TapEvent _currentEvent;
        private TapEventsController.EState _state;
        
        private float _timeLeft;
        /// <summary>
        /// Event index queued by InitializeEvent during Active or Playing; -1 means pick at random.
        /// </summary>
        private int _nextEventIndex = -1;

        /// <summary>
        /// Maps each unmet unlock condition to its model; null means no event is locked, which
        /// ChangeEvent treats as all available.
        /// </summary>
        private Dictionary<IConditionController, TapEventModel> _lockedTapEvents;

        public event Action<TapEvent> OnEventActive;

        public event Action<TapEvent> OnEventTimeout;

        public event Action OnTimeLeftChange;

        public UpdateNodeInfo UpdateNode
        {
            get => _updateNode;
            set => _updateNode = value;
        }

        public TapEventModel[] TapEvents => _tapEvents;

        public TapEvent CurrentEvent => _currentEvent;

        public bool CanChangeEvent
        {
            get => _canChangeEvent;
            // Only a real change acts; switching back to true with a pending timeout fires
            // OnEventTimeout and picks the next event right then.
            set
            {
                if (value != _canChangeEvent)
                {
                    _canChangeEvent = value;

                    if (_canChangeEvent && _changeEvent)
                    {
                        OnEventTimeout?.Invoke(_currentEvent);

                        ChangeEvent();
                    }
                }
            }
        }

        public float TimeLeft
        {
            get => _timeLeft;
            // Clamps to 0 and raises OnTimeLeftChange only on an actual change; only the Playing
            // branch writes through here, so the other phases count down silently.
            private set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (value != _timeLeft)
                {
                    _timeLeft = value;

                    OnTimeLeftChange?.Invoke();
                }
            }
        }

        private void OnDestroy()
        {
            // Removal is skipped when no update manager instance exists at destroy time.
            if (Singleton<UpdateManager>.HasInstance) Singleton<UpdateManager>.Instance.Remove(this);
        }

        /// <summary>
        /// Idle is set before any change, so a blocked timeout leaves the event Idle and no longer
        /// counting down.
        /// </summary>
        private void CurrentEventTimeout()
        {
            _state = EState.Idle;

            if (_canChangeEvent)
            {
                OnEventTimeout?.Invoke(_currentEvent);

                ChangeEvent();
            }
            else
            {
                _changeEvent = true;
            }
        }

        private void ActivateCurrentEvent()
        {
            _currentEvent.ActivateEvent();

            // The offer window always uses the controller's timeout, not a per-model value.
            _timeLeft = _timeout;
            _state = EState.Active;

            OnEventActive?.Invoke(_currentEvent);
        }

        /// <summary>
        /// Uses the index directly, without checking locks or range; an index outside the array
        /// throws.
        /// </summary>
        private void ChangeEvent(int eventIndex)
        {
            _changeEvent = false;

            _currentEvent = new TapEvent(_tapEvents[eventIndex], _context);

            _timeLeft = _currentEvent.Model.WaitDuration;
            _state = EState.Delaying;
        }

        private void ChangeEvent()
        {
            _changeEvent = false;

            if (_nextEventIndex < 0)
            {
                // Only models not held in the lock map take part, each adding its Chance to the
                // total.
                float weightSum = 0;

                List<TapEventModel> availableEvents = new List<TapEventModel>();

                for (int a = 0; a < _tapEvents.Length; a++)
                {
                    if (_lockedTapEvents == null || !_lockedTapEvents.ContainsValue(_tapEvents[a]))
                    {
                        availableEvents.Add(_tapEvents[a]);

                        weightSum += _tapEvents[a].Chance;
                    }
                }

                // With every event locked, the current event and state are left as they are; an
                // unlock calls this again only when no event was ever set.
                if (availableEvents.Count > 0)
                {
                    // With all weights zero the roll is 0, and the first available event wins
                    // since 0 is not below 0.
                    float random = UnityEngine.Random.Range(0f, weightSum);

                    for (int a = 0; a < availableEvents.Count; a++)
                    {
                        // Weights are taken off from the top: with weights 1 and 3 (sum 4) and a
                        // roll of 2.5, removing 1 leaves 3 and 2.5 is below it; removing 3 leaves
                        // 0 and 2.5 reaches it, so the second event wins.
                        weightSum -= availableEvents[a].Chance;

                        if (random >= weightSum)
                        {
                            _currentEvent = new TapEvent(availableEvents[a],_context);

                            break;
                        }
                    }

                    _timeLeft = _currentEvent.Model.WaitDuration;
                    _state = TapEventsController.EState.Delaying;
                }
            }
            else
            {
                ChangeEvent(_nextEventIndex);
                _nextEventIndex = -1;
            }
        }
        
        private void UnlockCondition_OnComplete(IConditionController unlockCondition)
        {
            // Unsubscribing first makes each condition run this once; when the last lock goes the
            // map is dropped to null.
            unlockCondition.OnComplete -= UnlockCondition_OnComplete; 
            _lockedTapEvents.Remove(unlockCondition);

            if (_lockedTapEvents.Count == 0)
            {
                _lockedTapEvents = null;
            }

            // Starts the cycle only if no event has been set yet; otherwise the unlocked model
            // simply joins later picks.
            if (_currentEvent == null)
            {
                ChangeEvent();
            }
        }

        public void Setup(TapEventsModule context)
        {
            _context = context;

            TapEventsSaveData data = _context.Persistence.Data;
            
            // Records are null when nothing was saved, and then the models keep their runtime
            // values.
            if (data.TapEventsRecords != null)
            {
                    for (int a = 0; a < _tapEvents.Length; a++)
                    {
                        // Only models whose key is in the save get a record, and the model setter
                        // keeps it only if higher.
                        TapEventData tapEventData = data.GetTapEventDataByKey(_tapEvents[a].Key);

                        if (tapEventData != null)
                        {
                            _tapEvents[a].Record = tapEventData.Record;
                        }
                    }
            }
        }

        public void Init()
        {
            for (int a = 0; a < _tapEvents.Length; a++)
            {
                if (_tapEvents[a].UnlockCondition != null)
                {
                    // A condition already met is disposed at once and leaves the event available;
                    // an unmet one stays subscribed and locks the event until it completes.
                    IConditionController unlockCondition = _tapEvents[a].UnlockCondition.GetController(_context.ModulesManager);
                    
                    if (unlockCondition.Check())
                    {
                        unlockCondition.Dispose();
                    }
                    else
                    {
                        unlockCondition.OnComplete += UnlockCondition_OnComplete;
                        
                        if (_lockedTapEvents == null)
                        {
                            _lockedTapEvents = new Dictionary<IConditionController, TapEventModel>();
                        }
                        
                        _lockedTapEvents.Add(unlockCondition, _tapEvents[a]);
                    }
                }
            }

            // Skips the random pick when an event was already set, such as by InitializeEvent.
            if (_currentEvent == null)
            {
                ChangeEvent();
            }
            
            // Registering last means the first OnUpdate already sees the event picked above.
            Singleton<UpdateManager>.Instance.Add(this);
        }

        /// <summary>
        /// In Idle or Delaying the given event replaces the current one at once; in Active or
        /// Playing it is queued for the next ChangeEvent.
        /// </summary>
        public void InitializeEvent(int eventIndex)
        {
            if (_state != EState.Active && _state != EState.Playing)
            {
                ChangeEvent(eventIndex);
            }
            else
            {
                _nextEventIndex = eventIndex;
            }
        }

        /// <summary>
        /// Switches the countdown to the model's event duration and enters Playing whatever the
        /// current state; with no current event this throws.
        /// </summary>
        public void StartTapEvent()
        {
            _timeLeft = _currentEvent.Model.EventDuration;
            _state = EState.Playing;

            _currentEvent.StartEvent();
        }

        /// <summary>
        /// Pays out through EndEvent before the next pick, regardless of CanChangeEvent.
        /// </summary>
        private void EndTapEvent()
        {
            _currentEvent.EndEvent();
            _state = EState.Idle;
            
            ChangeEvent();
        }

        #region GameUpdate

        public void OnUpdate()
        {
            if (_currentEvent != null)
            {
                switch (_state)
                {
                    case EState.Delaying:
                        // Delaying and Active use the manager's real delta time, so they keep
                        // counting when scaled time is slowed.
                        _timeLeft -= Singleton<UpdateManager>.Instance.RealDeltaTime;

                        if (_timeLeft <= 0)
                        {
                            ActivateCurrentEvent();
                        }

                        break;
                    case EState.Active:
                        _timeLeft -= Singleton<UpdateManager>.Instance.RealDeltaTime;

                        if (_timeLeft <= 0)
                        {
                            CurrentEventTimeout();
                        }

                        break;
                    case EState.Playing:
                        // Playing uses Unity's scaled delta time through the clamping setter,
                        // which also raises OnTimeLeftChange.
                        TimeLeft -= Time.deltaTime;

                        // The setter clamps at 0, so the count lands exactly on 0 and the event
                        // ends that frame.
                        if (_timeLeft <= 0)
                        {
                            EndTapEvent();
                        }

                        break;
                }
            }
        }

        #endregion
    }
}
