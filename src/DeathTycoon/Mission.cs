/*
 * Represents one active daily mission. It builds a condition controller from its model's complete
 * condition and forwards progress and completion through static events. A mission is created
 * either fresh from a model or from saved MissionData. A restored mission already at its complete
 * value is marked done and not subscribed. Each progress step saves the module's data. Completion
 * and Cycle dispose the controller; Cycle also swaps in a randomly picked model and marks the
 * mission as cycled.
 */
using System;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class Mission
    {
        private DailyMissionsModule _context;
        private MissionModel _model;
        private IConditionController _completeConditionController;

        private bool _completed;
        private bool _cycled;

        public MissionModel Model
        {
            get
            {
                return _model;
            }
        }
        public bool Completed
        {
            get
            {
                return _completed;
            }
        }
        public bool Cycled
        {
            get
            {
                return _cycled;
            }
        }
        public IConditionController CompleteConditionController
        {
            get
            {
                return _completeConditionController;
            }
        }

        public static event Action<Mission> OnComplete;
        public static event Action<Mission> OnProgress;
        public static event Action<Mission> OnCycle;

        public Mission(DailyMissionsModule context, MissionData data)
        {
            _context = context;
            // The model is looked up by the saved key in the controller's pool.
            _model = _context.Controller.GetMissionByKey(data.ModelKey);
            _cycled = data.Cycled;

            Init(data.CompleteValue, data.Progress);
        }
        public Mission(DailyMissionsModule context, MissionModel model)
        {
            _context = context;
            _model = model;

            Init();
        }

        private void OnDestroy()
        {
            Stop();
        }

        private void Init(double completeValue, double progress)
        {
            // Completion is derived, not stored: a progress of 5 against a complete value of 5
            // restores as completed. The controller is still built in that case, and MissionData
            // reads both values back from it.
            _completed = progress >= completeValue;
            _completeConditionController = _model.CompleteCondition.GetController(_context.ModulesManager, completeValue, progress);

            if (!_completed)
            {
                _completeConditionController.OnProgress += CompleteConditionController_OnProgress;
                _completeConditionController.OnComplete += CompleteConditionController_OnComplete;
            }
        }
        private void Init()
        {
            _completeConditionController = _model.CompleteCondition.GetController(_context.ModulesManager);
            _completeConditionController.OnProgress += CompleteConditionController_OnProgress;
            _completeConditionController.OnComplete += CompleteConditionController_OnComplete;
        }
        
        private void CompleteConditionController_OnComplete(IConditionController condition)
        {
            Complete();
        }
        private void CompleteConditionController_OnProgress(IConditionController condition)
        {
            // Every progress step saves the module's whole state before listeners are notified.
            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();

            OnProgress?.Invoke(this);
        }

        private void Complete()
        {
            // Set before the event, so the controller's handler counts this mission as completed
            // when it checks every slot.
            _completed = true;
            OnComplete?.Invoke(this);

            Stop();
        }

        public void Stop()
        {
            if(_completeConditionController != null)
                _completeConditionController.Dispose();
        }

        /// <summary>
        /// Disposes the current controller and fires OnCycle while the old model is still set, then
        /// replaces the model.
        /// </summary>
        public void Cycle()
        {
            Stop();
            OnCycle?.Invoke(this);

            // This mission's slot still holds the old model, so PickRandomMission rejects models
            // whose complete condition has the old model's type, as well as those of the other
            // missions.
            _model = _context.Controller.PickRandomMission();
            // Recorded in MissionData, so a restored mission keeps its cycled state.
            _cycled = true;

            Init();

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }
    }
}
