/*
 * MessagePack save record that holds only whether the tap-events tutorial is finished; Fill copies
 * the module's IsCompleted flag into it.
 */
using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject(false)]
    public class TapEventsTutorialSaveData : RalleVel.GameFramework.Persistence.ISaveData<TapEventsTutorialModule>
    {
        private bool _isComplete;

        public TapEventsTutorialSaveData()
        {
        }

        /// <summary>
        /// The only serialized member, stored under key 0.
        /// </summary>
        [Key(0)]
        public bool IsComplete { get => _isComplete; set => _isComplete = value; }


        public void Fill(TapEventsTutorialModule context)
        {
            _isComplete = context.IsCompleted;
        }
    }
}
