/*
 * MessagePack record holding whether the auto-collect tutorial is complete; Fill copies the flag
 * from the module when it is saved, and the module reads IsComplete back during Setup.
 */
using com.RalleVel.GameFramework.Persistence;
using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class AutoCollectTutorialSaveData : ISaveData<AutoCollectTutorialModule>
    {
        /// <summary>
        /// Backing field; only the IsComplete property is serialized, under key 0.
        /// </summary>
        private bool              _isComplete;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROPERTIES
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        [Key(0)]
        public bool IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public void Fill(AutoCollectTutorialModule context)
        {
            // Copies the module's IsCompleted, which is the one value stored.
            _isComplete = context.IsCompleted;
        }
    }
}
