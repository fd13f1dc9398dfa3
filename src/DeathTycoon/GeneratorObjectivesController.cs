/*
 * Tracks objective progress for one generator, or for all generators when built with a null
 * generator, and hands out each objective's reward in order. Two indices drive it: the objective
 * index is the last objective whose required level has been reached, and the reward index is the
 * next objective whose reward is unclaimed. A reward can be claimed while the reward index is at
 * or below the objective index. Setup restores the indices from save data, Init subscribes to
 * generator level changes, and each level change recomputes the shown values and advances the
 * objective index.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GeneratorObjectivesController
    {
        //SIGNALS
        public static event Action<GeneratorObjectivesController, Objective> OnHardCurrencyRewardClaim;
        public static event Action<GeneratorObjectivesController, Objective, Dictionary<CardModel, int>> OnCardsPackRewardClaim;
        public static event Action<bool> OnCanClaimSomeRewardChange;
        public event Action<GeneratorObjectivesController> OnCanClaimRewardChange;
        public event Action OnCurrentRewardChange;

        //STATICS
        private static int _canClaimSomeRewardCount;
        //variables and properties
        private ObjectivesModule _context;
        private readonly Generator _generator;
        private GeneratorObjectives _model;

        public static bool CanClaimSomeReward { get { return _canClaimSomeRewardCount > 0; } }

        /// <summary>
        /// Loaded lazily from Resources, either by generator index or as the all-generators asset,
        /// and each objective gets its position as its index. UnloadModel drops it, so the next
        /// access reloads and renumbers.
        /// </summary>
        public GeneratorObjectives Model
        {
            get
            {
                if (_model == null)
                {
                    if (_generator == null)
                        _model = Resources.Load<GeneratorObjectives>("GeneratorObjectives_All");
                    else
                        _model = Resources.Load<GeneratorObjectives>("GeneratorObjectives_" + _generator.Index);

                    for (int i = 0; i < _model.Objectives.Length; i++)
                        _model.Objectives[i].Initialize(i);
                }
                return _model;
            }
        }
        public Generator Generator => _generator;
        public int CurrentObjectiveIndex
        {
            get { return _currentObjectiveIndex; }
            // Only increases are applied, so objective progress never moves back; each increase
            // re-evaluates the claim flag.
            private set
            {
                if (value > _currentObjectiveIndex)
                {
                    _currentObjectiveIndex = value;
                    CanClaimReward = _currentRewardIndex <= _currentObjectiveIndex;
                }

            }
        }
        public int CurrentRewardIndex
        {
            get { return _currentRewardIndex; }
            // Only increases are applied. The reward objective is updated before
            // SetGeneratorObjectiveValues because that method reads it. The save and Clear run on
            // every call, including ignored values.
            private set
            {
                if (value > _currentRewardIndex)
                {
                    _currentRewardIndex = value;
                    _currentObjectiveReward = _currentRewardIndex < Model.Objectives.Length ? Model.Objectives[_currentRewardIndex] : null;

                    SetGeneratorObjectiveValues();

                    CanClaimReward = _currentRewardIndex <= _currentObjectiveIndex;

                    if (OnCurrentRewardChange != null)
                        OnCurrentRewardChange();
                }

                _context.Persistence.SaveAsync();
                _context.Persistence.Clear();
            }
        }
        private int _currentRewardIndex;
        /// <summary>
        /// -1 means no objective reached yet; with the reward index at 0, CanClaimReward starts
        /// false because 0 &lt;= -1 is false.
        /// </summary>
        private int _currentObjectiveIndex = -1;
        private Objective _currentObjective;
        private Objective _currentObjectiveReward;
        public bool CanClaimReward
        {
            get { return _canClaimReward; }
            private set
            {
                // The event and the static count change only on a real transition.
                // OnCanClaimSomeRewardChange fires only when the count goes from 0 to 1 or from 1
                // to 0; with two claimable controllers the count is 2, and only the first one
                // raised it to true.
                if (value != _canClaimReward)
                {
                    _canClaimReward = value;

                    if (OnCanClaimRewardChange != null)
                        OnCanClaimRewardChange(this);

                    if (_canClaimReward)
                    {
                        _canClaimSomeRewardCount++;
                        if (_canClaimSomeRewardCount == 1 && OnCanClaimSomeRewardChange != null)
                            OnCanClaimSomeRewardChange(true);
                    }
                    else
                    {
                        _canClaimSomeRewardCount--;
                        if (_canClaimSomeRewardCount == 0 && OnCanClaimSomeRewardChange != null)
                            OnCanClaimSomeRewardChange(false);
                    }
                }
            }
        }
        private bool _canClaimReward;
        private uint _currentLevel;
        private uint _currentValue;
        private uint _objectiveValue;
        public uint CurrentValue => _currentValue;
        public uint ObjectiveValue => _objectiveValue;
        public Objective CurrentObjectiveReward => _currentObjectiveReward;

        //CONSTRUCTORS
        public GeneratorObjectivesController(Generator generator, ObjectivesModule context)
        {
            _generator = generator;
            _context = context;
        }

        ~GeneratorObjectivesController()
        {
            // Removes this instance from the static count if it was counted, and detaches the
            // level handlers that Init attached.
            if (_canClaimReward)
                _canClaimSomeRewardCount--;

            if (_generator == null && _context != null)
            {
                for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
                    _context.Generators.Controller.Generators[i].OnLevelChange -= Generator_OnLevelChange;
            }
            else if (_generator != null)
                _generator.OnLevelChange -= Generator_OnLevelChange;
        }

        //PRIVATE METHODS
        private void SetNextGeneratorObjective()
        {
            if (_currentObjective == null || _currentLevel >= _currentObjective.RequiredGeneratorLevel)
            {
                // Scans forward from the next objective and stops at the first one whose required
                // level is above the current level. Example: required levels 10, 25 and 50,
                // current level 30 and objective index -1. Objectives 0 and 1 pass, objective 2
                // stops the scan, and the index becomes 1.
                int index = _currentObjectiveIndex;
                for (int i = _currentObjectiveIndex + 1; i < Model.Objectives.Length; i++)
                {
                    if (_currentLevel < Model.Objectives[i].RequiredGeneratorLevel)
                        break;
                    else
                        index = i;
                }

                CurrentObjectiveIndex = index;
                UnloadModel();
            }
        }
        private void SetGeneratorObjectiveValues()
        {
            if (_generator == null)
            {
                // For the all-generators controller, the level is the lowest generator level, the
                // value counts generators at or above the current reward's required level, and the
                // target is the generator count. Example: levels 12, 30 and 8 with required level
                // 10 give level 8, value 2 and target 3.
                _currentLevel = uint.MaxValue;
                _currentValue = 0;
                for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
                {
                    if (_context.Generators.Controller.Generators[i].Level < _currentLevel)
                        _currentLevel = _context.Generators.Controller.Generators[i].Level;

                    if (_currentObjectiveReward != null && _context.Generators.Controller.Generators[i].Level >= _currentObjectiveReward.RequiredGeneratorLevel)
                        _currentValue += 1;
                }

                _objectiveValue = (uint)_context.Generators.Controller.Generators.Length;
            }
            else
            {
                // For one generator, the value is its level and the target is the required level;
                // once every reward is claimed, these two keep their last values.
                _currentLevel = _generator.Level;

                if (_currentObjectiveReward != null)
                {
                    _currentValue = _generator.Level;
                    _objectiveValue = _currentObjectiveReward.RequiredGeneratorLevel;
                }
            }
        }

        //SIGNALS LISTENER
        private void Generator_OnLevelChange(uint change)
        {
            // Values are computed first, since SetNextGeneratorObjective compares objectives with
            // the _currentLevel that this call sets.
            SetGeneratorObjectiveValues();
            SetNextGeneratorObjective();
        }

        //METHODS
        public void Setup(GeneratorObjectivesData data)
        {
            if (data != null)
            {
                // The fields are written directly, skipping the setters, so restoring causes no
                // events or saves.
                _currentRewardIndex = data.CurrentRewardIndex;
                _currentObjectiveIndex = data.CurrentObjectiveIndex;
            }

            _currentObjectiveReward = _currentRewardIndex < Model.Objectives.Length ? Model.Objectives[_currentRewardIndex] : null;

            SetGeneratorObjectiveValues();
            SetNextGeneratorObjective();
            CanClaimReward = _currentRewardIndex <= _currentObjectiveIndex;
        }
        public void Init()
        {
            // Only the all-generators controller listens to every generator, because its minimum
            // level can change when any generator levels up.
            if (_generator != null)
                _generator.OnLevelChange += Generator_OnLevelChange;
            else
            {
                for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
                    _context.Generators.Controller.Generators[i].OnLevelChange += Generator_OnLevelChange;
            }
        }
        public void UnloadModel()
        {
            if (_model != null)
            {
                Resources.UnloadAsset(_model);
                _model = null;
            }
        }
        public void ClaimReward()
        {
            // Must only be called while an unclaimed reward remains, since _currentObjectiveReward
            // is null after the last one. Incrementing the reward index afterwards raises
            // OnCurrentRewardChange and saves.
            _currentObjectiveReward.ClaimReward(_context);

            if (OnHardCurrencyRewardClaim != null)
                OnHardCurrencyRewardClaim(this, _currentObjectiveReward);

            CurrentRewardIndex++;
        }

        public void ClaimReward(out CardsPackController cardsPackController, out Dictionary<CardModel, int> cardsQuantity)
        {
            // Fills the out values from the objective (null for a currency reward), then advances
            // the reward index like the other overload.
            _currentObjectiveReward.ClaimReward(_context, out cardsPackController, out cardsQuantity);

            if (OnCardsPackRewardClaim != null)
                OnCardsPackRewardClaim(this, _currentObjectiveReward, cardsQuantity);

            CurrentRewardIndex++;
            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }
    }

}
