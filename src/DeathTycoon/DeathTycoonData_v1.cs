/*
 * Groups the game's save sections into one object that both Unity and MessagePack can serialize.
 * Each section is created lazily: its property getter builds a default instance the first time it
 * finds the field null, so the getters never return null. FillData runs the base class's fill and
 * then has each section capture its current state; going through the getters creates any missing
 * section first. Clear drops every section, so the next access starts again from fresh defaults.
 */
using System;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  [Serializable]
  [MessagePackObject(false)]
  public class DeathTycoonData_v1 : com.RalleVel.GameFramework.IdleGameSaveData_v1
  {
    /// <summary>
    /// Unity serializes these private fields directly, while MessagePack reads and writes the keyed
    /// public properties below.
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
    private TimeBoostSaveData _timeBoost;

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
    /// Every section starts as null and is only built when its property is first read.
    /// </summary>
    public DeathTycoonData_v1()
    {

    }

    /// <summary>
    /// The integer keys identify each section in the MessagePack data, so renumbering them would
    /// stop older saves from loading into the same sections. A null assigned through the setter is
    /// replaced with a new default instance on the next read.
    /// </summary>
    [Key(5)]
    public GameStateSaveData GameState { get { if (_gameState is null) { _gameState = new GameStateSaveData(); } return _gameState; } set => _gameState = value; }

    [Key(6)]
    public TutorialSaveData Tutorial { get { if (_tutorial is null) { _tutorial = new TutorialSaveData(); } return _tutorial; } set => _tutorial = value; }

    [Key(7)]
    public BuildingsExpansionsSaveData GeneratorsExtensions { get { if (_generatorsExtensions is null) { _generatorsExtensions = new BuildingsExpansionsSaveData(); } return _generatorsExtensions; } set => _generatorsExtensions = value; }

    [Key(8)]
    public GeneratorsObjectivesSaveData GeneratorsObjectives { get { if (_generatorsObjectives is null) { _generatorsObjectives = new GeneratorsObjectivesSaveData(); } return _generatorsObjectives; } set => _generatorsObjectives = value; }

    [Key(9)]
    public CardsSaveData Cards { get { if (_cards is null) { _cards = new CardsSaveData(); } return _cards; } set => _cards = value; }

    [Key(10)]
    public TimeBoostSaveData TimeBoost { get { if (_timeBoost is null) { _timeBoost = new TimeBoostSaveData(); } return _timeBoost; } set => _timeBoost = value; }

    [Key(11)]
    public GemsPacksSaveData GemsPacks { get { if (_gemsPacks is null) { _gemsPacks = new GemsPacksSaveData(); } return _gemsPacks; } set => _gemsPacks = value; }

    [Key(12)]
    public DealSaveData Deal { get { if (_deal is null) { _deal = new DealSaveData(); } return _deal; } set => _deal = value; }

    [Key(13)]
    public PiggyBankSaveData PiggyBank { get { if (_piggyBank is null) { _piggyBank = new PiggyBankSaveData(); } return _piggyBank; } set => _piggyBank = value; }

    [Key(14)]
    public TapEventsSaveData TapEvents { get { if (_tapEvents is null) { _tapEvents = new TapEventsSaveData(); } return _tapEvents; } set => _tapEvents = value; }

    [Key(15)]
    public DailyMissionsSaveData DailyMissions { get { if (_dailyMissions is null) { _dailyMissions = new DailyMissionsSaveData(); } return _dailyMissions; } set => _dailyMissions = value; }

    /// <summary>
    /// The base fill runs before any section fills. Each call goes through a property, so a section
    /// that was never loaded is created with defaults and then filled.
    /// </summary>
    public override void FillData()
    {
      base.FillData();

      GameState.FillData();
      Tutorial.FillData();
      GeneratorsExtensions.FillData();
      GeneratorsObjectives.FillData();
      Cards.FillData();
      TimeBoost.FillData();
      GemsPacks.FillData();
      Deal.FillData();
      PiggyBank.FillData();
      TapEvents.FillData();
      DailyMissions.FillData();
    }

    /// <summary>
    /// The fields are set to null instead of being emptied in place. Any later read through a
    /// property therefore gets a brand-new default section, not the old object.
    /// </summary>
    public override void Clear()
    {
      base.Clear();

      _gameState = null;
      _tutorial = null;
      _generatorsExtensions = null;
      _generatorsObjectives = null;
      _cards = null;
      _timeBoost = null;
      _gemsPacks = null;
      _deal = null;
      _piggyBank = null;
      _tapEvents = null;
      _dailyMissions = null;
    }
  }
}
