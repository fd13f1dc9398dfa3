/*
 * Holds the completion flags of five tutorials for saving. Unity serializes them through the
 * private fields, and MessagePack through the keyed properties. FillData copies each tutorial
 * singleton's IsOver into the fields before a save. TapEventTutorial reads its own flag back when
 * it initializes.
 */
using UnityEngine;
using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    [MessagePackObject(false)]
    public class TutorialSaveData
    {
        [SerializeField] bool _autoCollectTutorialOver;
        [SerializeField] bool _improveTutorialOver;
        [SerializeField] bool _tapEventTutorialOver;
        [SerializeField] bool _getCardsTutorialOver;
        [SerializeField] bool _upgradeCardsTutorialOver;

        /// <summary>
        /// MessagePack stores these values by the integer keys 0 to 4 rather than by name. Changing
        /// or reusing a key would make existing saves map to the wrong flag.
        /// </summary>
        [Key(0)]
        public bool AutoCollectTutorialOver
        {
            get { return _autoCollectTutorialOver; }
            set { _autoCollectTutorialOver = value; }
        }

        [Key(1)]
        public bool ImproveTutorialOver
        {
            get { return _improveTutorialOver; }
            set { _improveTutorialOver = value; }
        }

        [Key(2)]
        public bool TapEventTutorialOver
        {
            get { return _tapEventTutorialOver; }
            set { _tapEventTutorialOver = value; }
        }

        [Key(3)]
        public bool GetCardsTutorialOver
        {
            get { return _getCardsTutorialOver; }
            set { _getCardsTutorialOver = value; }
        }

        [Key(4)]
        public bool UpgradeCardsTutorialOver
        {
            get { return _upgradeCardsTutorialOver; }
            set { _upgradeCardsTutorialOver = value; }
        }

        /// <summary>
        /// Reads five tutorial singletons directly, so each of those tutorials must have an
        /// instance when this is called.
        /// </summary>
        public void FillData()
        {
            _autoCollectTutorialOver = Singleton<AutoCollectTutorial>.Instance.IsOver;
            _improveTutorialOver = Singleton<ImproveGeneratorTutorial>.Instance.IsOver;
            _tapEventTutorialOver = Singleton<TapEventTutorial>.Instance.IsOver;
            _getCardsTutorialOver = Singleton<GetCardsTutorial>.Instance.IsOver;
            _upgradeCardsTutorialOver = Singleton<UpgradeCardsTutorial>.Instance.IsOver;
        }
    }
}
