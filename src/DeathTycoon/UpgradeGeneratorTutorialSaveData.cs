/*
 * MessagePack record holding whether the upgrade-generator tutorial is complete; Fill copies the
 * flag from its module, and IsComplete exposes it for reading and writing.
 */
using com.RalleVel.GameFramework.Persistence;
using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class UpgradeGeneratorTutorialSaveData : ISaveData<UpgradeGeneratorTutorialModule>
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
        public void Fill(UpgradeGeneratorTutorialModule context)
        {
            // Copies the module's IsCompleted, which is the one value stored.
            _isComplete = context.IsCompleted;
        }
    }
}
