/*
 * Saves five completion flags, one per tutorial, as MessagePack values under keys 0 to 4. Each
 * flag is false on a new instance.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class TutorialSaveData
    {
        [SerializeField]
        bool _autoCollectTutorialOver;
        [SerializeField]
        bool _improveTutorialOver;
        [SerializeField]
        bool _tapEventTutorialOver;
        [SerializeField]
        bool _getCardsTutorialOver;
        [SerializeField]
        bool _upgradeCardsTutorialOver;

        public TutorialSaveData() { }

        /// <summary>
        /// Each key number fixes the flag's slot in the stored array, so renumbering or reusing a
        /// key would make existing saves load into the wrong flag.
        /// </summary>
        [Key(0)]
        public bool AutoCollectTutorialOver { get => _autoCollectTutorialOver; set => _autoCollectTutorialOver = value; }
        [Key(1)]
        public bool ImproveTutorialOver { get => _improveTutorialOver; set => _improveTutorialOver = value; }
        [Key(2)]
        public bool TapEventTutorialOver { get => _tapEventTutorialOver; set => _tapEventTutorialOver = value; }
        [Key(3)]
        public bool GetCardsTutorialOver { get => _getCardsTutorialOver; set => _getCardsTutorialOver = value; }
        [Key(4)]
        public bool UpgradeCardsTutorialOver { get => _upgradeCardsTutorialOver; set => _upgradeCardsTutorialOver = value; }

        public void FillData()
        {
        }
    }
}
