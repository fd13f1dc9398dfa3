/*
 * Stores one mission in MessagePack form: the model key, the condition's complete value and
 * progress, and the cycled flag, under keys 0 to 3. The constructor taking a Mission fills it from
 * a live mission. Mission's restoring constructor reads it back and treats progress at or above
 * the complete value as completed.
 */
using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class MissionData
    {
        private string _modelKey;
        private double _completeValue;
        private double _progress;
        private bool _cycled;

        [Key(0)]
        public string ModelKey
        {
            get
            {
                return _modelKey;
            }
            set
            {
                _modelKey = value;
            }
        }
        [Key(1)]
        public double CompleteValue
        {
            get
            {
                return _completeValue;
            }
            set
            {
                _completeValue = value;
            }
        }
        [Key(2)]
        public double Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
            }
        }
        [Key(3)]
        public bool Cycled
        {
            get
            {
                return _cycled;
            }
            set
            {
                _cycled = value;
            }
        }

        /// <summary>
        /// Empty constructor, so the serializer can fill the record through the keyed setters.
        /// </summary>
        public MissionData()
        {

        }
        /// <summary>
        /// Requires a mission with a model and a condition controller; the controller is read even
        /// when the mission is already completed.
        /// </summary>
        public MissionData(Mission mission)
        {
            _modelKey = mission.Model.Key;
            _completeValue = mission.CompleteConditionController.CompleteValue;
            _progress = mission.CompleteConditionController.Progress;
            _cycled = mission.Cycled;
        }
    }
}
