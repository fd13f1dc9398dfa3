using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Serialized state of one mission, resolved back to its model through ModelKey.
    /// </summary>
    [MessagePackObject]
    public class MissionData
    {
        private string _modelKey;
        /// <summary>
        /// Stored as uint, so fractional or negative controller values are truncated or wrap when
        /// saved.
        /// </summary>
        private uint _completeValue;
        private uint _progress;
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
        public uint CompleteValue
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
        public uint Progress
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

        public MissionData()
        {

        }
        public MissionData(Mission mission)
        {
            _modelKey = mission.Model.Key;
            _completeValue = (uint)mission.CompleteConditionController.CompleteValue;
            _progress = (uint)mission.CompleteConditionController.Progress;
            _cycled = mission.Cycled;
        }
    }
}
