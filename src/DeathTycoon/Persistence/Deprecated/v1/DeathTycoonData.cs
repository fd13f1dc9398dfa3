/*
 * Root save object that gathers eleven feature sections on top of IdleGameSaveData, from game
 * state and tutorial to deal, piggy bank, tap events and daily missions. Every section property
 * creates an empty section on first read, so a getter never returns null. Fill runs the base Fill
 * and then each section's FillData in a fixed order. Clear runs the base Clear and drops all
 * sections, so the next read of any property yields a fresh, empty one.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class DeathTycoonData : IdleGameSaveData
    {
        /// <summary>
        /// Backing fields for the sections below; each may be null until its property is read or
        /// set.
        /// </summary>
        [SerializeField]
        private GameStateSaveData _gameState;
        [SerializeField]
        private TutorialSaveData _tutorial;
        [SerializeField]
        private BuildingsExpansionsSaveData _generatorsExtensions;
        [SerializeField]
        private GeneratorsObjectivesSaveData _generatorsObjectives;
        [SerializeField]
        private CardsSaveData _cards;
        [SerializeField]
        private TimeBoostSaveData _temporaryBoost;
        [SerializeField]
        private GemsPacksSaveData _gemsPacks;
        [SerializeField]
        private DealSaveData _deal;
        [SerializeField]
        private PiggyBankSaveData _piggyBank;
        [SerializeField]
        private TapEventsSaveData _tapEvents;
        [SerializeField]
        private DailyMissionsSaveData _dailyMissions;

        /// <summary>
        /// Keys run from 5 to 15 with no gaps. The key numbers, not the declaration order, set each
        /// section's position in the MessagePack array, so renumbering one breaks reading existing
        /// saves. Each getter stores the section it allocates, and a null passed to a setter is
        /// replaced at the next read.
        /// </summary>
        [Key(5)] public GameStateSaveData GameState { get { if (_gameState == null) { _gameState = new GameStateSaveData(); } return _gameState; } set => _gameState = value; }
        [Key(6)] public TutorialSaveData Tutorial { get { if (_tutorial == null) { _tutorial = new TutorialSaveData(); } return _tutorial; } set => _tutorial = value; }
        [Key(7)] public BuildingsExpansionsSaveData GeneratorsExtensions { get { if (_generatorsExtensions == null) { _generatorsExtensions = new BuildingsExpansionsSaveData(); } return _generatorsExtensions; } set => _generatorsExtensions = value; }
        [Key(8)] public GeneratorsObjectivesSaveData GeneratorsObjectives { get { if (_generatorsObjectives == null) { _generatorsObjectives = new GeneratorsObjectivesSaveData(); } return _generatorsObjectives; } set => _generatorsObjectives = value; }
        [Key(9)] public CardsSaveData Cards { get { if (_cards == null) { _cards = new CardsSaveData(); } return _cards; } set => _cards = value; }
        [Key(10)] public TimeBoostSaveData TemporaryBoost { get { if (_temporaryBoost == null) { _temporaryBoost = new TimeBoostSaveData(); } return _temporaryBoost; } set => _temporaryBoost = value; }
        [Key(11)] public GemsPacksSaveData GemsPacks { get { if (_gemsPacks == null) { _gemsPacks = new GemsPacksSaveData(); } return _gemsPacks; } set => _gemsPacks = value; }
        [Key(12)] public DealSaveData Deal { get { if (_deal == null) { _deal = new DealSaveData(); } return _deal; } set => _deal = value; }
        [Key(13)] public PiggyBankSaveData PiggyBank { get { if (_piggyBank == null) { _piggyBank = new PiggyBankSaveData(); } return _piggyBank; } set => _piggyBank = value; }
        [Key(14)] public TapEventsSaveData TapEvents { get { if (_tapEvents == null) { _tapEvents = new TapEventsSaveData(); } return _tapEvents; } set => _tapEvents = value; }
        [Key(15)] public DailyMissionsSaveData DailyMissions { get { if (_dailyMissions == null) { _dailyMissions = new DailyMissionsSaveData(); } return _dailyMissions; } set => _dailyMissions = value; }

        /// <summary>
        /// Base state is filled before the sections. Every call goes through a getter, so any
        /// section that is still null is created here before its FillData runs.
        /// </summary>
        public override void Fill(Module context)
        {
            base.Fill(context);

            GameState.FillData();
            Tutorial.FillData();
            GeneratorsExtensions.FillData();
            GeneratorsObjectives.FillData();
            Cards.FillData();
            TemporaryBoost.FillData();
            GemsPacks.FillData();
            Deal.FillData();
            PiggyBank.FillData();
            TapEvents.FillData();
            DailyMissions.FillData();
        }

        /// <summary>
        /// Nulls the backing fields directly, so Clear allocates nothing. Each section reappears
        /// empty on its next property read.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            
            _gameState = null;
            _tutorial = null;
            _generatorsExtensions = null;
            _generatorsObjectives = null;
            _cards = null;
            _temporaryBoost = null;
            _gemsPacks = null;
            _deal = null;
            _piggyBank = null;
            _tapEvents = null;
            _dailyMissions = null;
        }
    }
}
