/*
 * Tracks a building's progress through its configured expansion steps, tied to one Generator. The
 * generator's level unlocks steps, and each opened step raises the generator's power multiplier.
 * Initialize must run first: it collects the child components, works out the highest step the
 * level allows, restores the saved opened and rewarded indices, reapplies the saved multipliers
 * and subscribes to level changes. Open takes the building to step 0, and Expand advances it one
 * step at a time. Both run curtain tweens that hide components not listed for the step and animate
 * the listed ones. Each opened step also gives one hard-currency reward, and ClaimReward pays
 * these out in order.
 */
using System;
using UnityEngine;
using DG.Tweening;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Economy;

namespace com.RalleVel.DeathTycoon
{
    public class Building : BetterBehaviour
    {
        /// <summary>
        /// These are ordered steps. For index i the code reads LevelRequired, VisibleComponents,
        /// GeneratorPowerMultiplicator and HardCurrencyReward, and Initialize calls Initialize(i)
        /// on each step.
        /// </summary>
        [SerializeField] private BuildingExpansion[] _expansions;

        private Generator _generator;
        private BuildingComponent[] _buildingComponents;

        /// <summary>
        /// This is the highest step whose LevelRequired the generator level meets, or -1 while no
        /// step is met. It is only ever raised, by Initialize and Generator_OnLevelChange.
        /// </summary>
        private int _allowedExpansionIndex = -1;
        /// <summary>
        /// This is the step currently opened, and -1 means the building has not been opened. For
        /// example, after Open and one Expand it is 1.
        /// </summary>
        private int _currentExpansionIndex = -1;

        /// <summary>
        /// This is the next step whose reward is still unclaimed. Rewards are paid from step 0
        /// upward.
        /// </summary>
        private int _currentRewardIndex;
        private bool _canClaimReward;

        public Generator Generator => _generator;
        public BuildingExpansion[] Expansions => _expansions;

        /// <summary>
        /// This is true while an allowed step has not been opened yet. For example, allowed 2 and
        /// current 1 gives true, and allowed 1 and current 1 gives false.
        /// </summary>
        public bool CanExpand { get { return _currentExpansionIndex < _allowedExpansionIndex; } }

        public bool CanClaimReward
        {
            get => _canClaimReward;
            // The setter raises the static event only when the value actually flips, so listeners
            // see each change once.
            private set
            {
                if (value != _canClaimReward)
                {
                    _canClaimReward = value;
                    OnCanClaimRewardChange?.Invoke(this);
                }
            }
        }

        public int AllowedExpansionIndex { get => _allowedExpansionIndex; }
        public int CurrentExpansionIndex
        {
            get => _currentExpansionIndex;
            private set
            {
                // Only increases are applied; setting a lower or equal index is ignored and leaves
                // CanClaimReward untouched.
                if (value > _currentExpansionIndex)
                {
                    _currentExpansionIndex = value;

                    // A reward is claimable when the opened step is in range, the generator level
                    // still meets that step's requirement, and the reward index has not passed the
                    // opened step. For example, current 1 and reward 0 gives true.
                    CanClaimReward = _currentExpansionIndex >= 0 && 
                        _currentExpansionIndex < _expansions.Length &&
                        _generator.Level >= _expansions[_currentExpansionIndex].LevelRequired &&
                        !(_currentRewardIndex > _currentExpansionIndex);
                }
            }
        }

        public int CurrentRewardIndex
        {
            get => _currentRewardIndex;
            private set
            {
                // This keeps the same only-increase rule. Recomputing afterwards lets the claims
                // walk through steps 0..current. With current 1, claims move the reward index 0→1
                // (still claimable), then 1→2, which turns CanClaimReward false.
                if (value > _currentRewardIndex)
                {
                    _currentRewardIndex = value;

                    CanClaimReward = _currentExpansionIndex >= 0 &&
                        _currentExpansionIndex < _expansions.Length &&
                        _generator.Level >= _expansions[_currentExpansionIndex].LevelRequired &&
                        !(_currentRewardIndex > _currentExpansionIndex); 
                }
            }
        }

        /// <summary>
        /// This is raised with true when a new step becomes allowed, and with false when opening
        /// reaches the highest allowed step.
        /// </summary>
        public event Action<bool> OnCanExpandChange;
        /// <summary>
        /// Because this event is static, a listener hears the claims of every building.
        /// </summary>
        public static event Action<Building, BuildingExpansion> OnClaimReward;

        public static event Action<Building> OnCanClaimRewardChange;
        public event Action OnCurrentRewardChange;

        /// <summary>
        /// This shows exactly the components listed in the current step and hides all others. It
        /// needs _currentExpansionIndex to be 0 or more.
        /// </summary>
        private void SetExpansionComponents()
        {
            for (int i = 0; i < _buildingComponents.Length; i++)
            {
                _buildingComponents[i].gameObject.
                    SetActive(_expansions[_currentExpansionIndex].VisibleComponents.Contains(_buildingComponents[i]));
            }
        }

        /// <summary>
        /// This is run before the curtain lifts. Listed components get PrepareExpand, and every
        /// other component is hidden.
        /// </summary>
        private void PrepareExpandComponents()
        {
            for (int i = 0; i < _buildingComponents.Length; i++)
            {
                if (_expansions[_currentExpansionIndex].VisibleComponents.Contains(_buildingComponents[i]))
                {
                    _buildingComponents[i].PrepareExpand();
                }
                else
                {
                    _buildingComponents[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// This is run once the curtain is up. Listed components play Expand, while unlisted ones
        /// stay hidden as PrepareExpandComponents left them.
        /// </summary>
        private void ExpandComponents()
        {
            for (int i = 0; i < _buildingComponents.Length; i++)
            {
                if (_expansions[_currentExpansionIndex].VisibleComponents.Contains(_buildingComponents[i]))
                {
                    _buildingComponents[i].Expand();
                }
            }
        }

        /// <summary>
        /// This pays the reward of step _currentRewardIndex into the scene EconomyModule's hard
        /// currency, raises both events and advances the reward index. It returns the amount paid,
        /// or 0 without side effects when nothing is claimable.
        /// </summary>
        public double ClaimReward()
        {
            if (!CanClaimReward)
            {
                return 0;
            }

            double rewardHardCurrency = _expansions[_currentRewardIndex].HardCurrencyReward;

            FindObjectOfType<EconomyModule>().HardCurrency.Add(rewardHardCurrency);

            OnClaimReward?.Invoke(this, _expansions[_currentRewardIndex]);

            // Advancing recomputes CanClaimReward through the setter, so it drops to false once
            // every opened step has been paid.
            CurrentRewardIndex++;

            OnCurrentRewardChange?.Invoke();

            return rewardHardCurrency;
        }

        /// <summary>
        /// This runs on each generator level change while subscribed. It only scans when no allowed
        /// step is waiting to be opened.
        /// </summary>
        private void Generator_OnLevelChange(uint change)
        {
            if (!CanExpand)
            {
                // The loop walks forward from the first unallowed step and stops at the first
                // requirement above the level. For example, requirements 1, 5 and 10, allowed 0
                // and level 6 give i=1 (5≤6, allowed becomes 1), then i=2 (10>6, stop).
                for (int i = _allowedExpansionIndex + 1; i < _expansions.Length; i++)
                {
                    if (_expansions[i].LevelRequired > _generator.Level)
                    {
                        break;
                    }

                    _allowedExpansionIndex = i;
                }

                if (CanExpand)
                {
                    // Once the last step is allowed there is nothing left to unlock, so the
                    // handler unsubscribes itself.
                    if (_allowedExpansionIndex == _expansions.Length - 1)
                    {
                        _generator.OnLevelChange -= Generator_OnLevelChange;
                    }

                    OnCanExpandChange?.Invoke(true);
                }
            }
        }

        public void Initialize(Generator generator)
        {
            _generator = generator;
            BuildingComponent[] buildingChildComponents = GetComponentsInChildren<BuildingComponent>(true);
            // Unity lists the component on this GameObject first, so copying from index 1 keeps
            // only the children, and the array is one shorter.
            _buildingComponents = new BuildingComponent[buildingChildComponents.Length - 1];
            for (int i = 0; i < _buildingComponents.Length; i++) //we stripped the building component found in ourselves
            {
                _buildingComponents[i] = buildingChildComponents[i + 1];
            }

            for (int i = 0; i < _expansions.Length; i++)
            {
                _expansions[i].Initialize(i);

                // This loop does not stop at an unmet requirement, so the allowed index becomes
                // the last index whose requirement is met.
                if (_expansions[i].LevelRequired <= generator.Level)
                {
                    _allowedExpansionIndex = i;
                }
            }

            var expansionData = FindObjectOfType<ExpandGeneratorsModule>().Persistence.Data.
                GeneratorExpansionData;
            if (expansionData != null)
            {
                // The saved indices are looked up by the generator's Index and written to the
                // fields directly, which bypasses the only-increase setters.
                _currentExpansionIndex = expansionData[_generator.Index].CurrentExpansionIndex;
                _currentRewardIndex = expansionData[_generator.Index].CurrentRewardIndex;
                CanClaimReward = _currentExpansionIndex >= 0 && 
                    _currentExpansionIndex < _expansions.Length &&
                    _generator.Level >= _expansions[_currentExpansionIndex].LevelRequired &&
                    !(_currentRewardIndex > _currentExpansionIndex);

                double powerMultiplier = 1;

                // The multipliers of all opened steps are multiplied together and applied once.
                // For example, steps 0 and 1 with 2 and 3 give 6. With index -1 the loop is
                // skipped and nothing is applied.
                for (int i = 0; i <= _currentExpansionIndex; i++)
                {
                    powerMultiplier *= _expansions[i].GeneratorPowerMultiplicator;
                }

                if (powerMultiplier != 1)
                {
                    _generator.ImprovePowerMultiplier(powerMultiplier);
                }

                OnCurrentRewardChange?.Invoke();
            }

            if (CanExpand)
            {
                OnCanExpandChange?.Invoke(true);
            }

            // Components appear only when the generator is above level 0 and a step is open;
            // otherwise every component is hidden.
            if (_generator.Level > 0 && _currentExpansionIndex >= 0)
            {
                SetExpansionComponents();
            }
            else
            {
                for (int i = 0; i < _buildingComponents.Length; i++)
                {
                    _buildingComponents[i].gameObject.SetActive(false);
                }
            }

            if(_allowedExpansionIndex < _expansions.Length)
            {
                _generator.OnLevelChange += Generator_OnLevelChange;
            }
        }

        public void Open(SpriteRenderer curtainRenderer, SpriteRenderer curtainIconRenderer)
        {
            // The first expansion, index 0, is opened behind the curtain animation. Its power
            // multiplier is applied on the first opening only; a kept step is applied on load.
            bool firstOpen = _currentExpansionIndex < 0;
            CurrentExpansionIndex = 0;

            // If step 0 is already the highest allowed step, listeners are told that no further
            // expansion is waiting.
            if (_currentExpansionIndex == _allowedExpansionIndex)
            {
                OnCanExpandChange?.Invoke(false);
            }

            if (firstOpen)
                _generator.ImprovePowerMultiplier(_expansions[0].GeneratorPowerMultiplicator);

            // The tween moves the curtain renderer's parent, not the renderer itself.
            Transform curtainTransform = curtainRenderer.transform.parent;
            PrepareExpandComponents();
            curtainTransform.DOLocalMoveY(0.5f, 0.25f).
                SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    curtainIconRenderer.gameObject.SetActive(true);
                    curtainTransform.gameObject.SetActive(false);
                    ExpandComponents();
                });

            GameAudioController.Instance.PlayCurtainUpSound();
        }

        public void Expand(SpriteRenderer curtainRenderer)
        {
            // Going through the setter recomputes CanClaimReward for the newly opened step.
            CurrentExpansionIndex++;

            if (_currentExpansionIndex == _allowedExpansionIndex)
            {
                OnCanExpandChange?.Invoke(false);
            }

            // Each expansion multiplies the generator's power by the new step's multiplier,
            // matching the product that Initialize rebuilds on load.
            _generator.ImprovePowerMultiplier(_expansions[_currentExpansionIndex].GeneratorPowerMultiplicator);

            Transform curtainTransform = curtainRenderer.transform.parent;
            // The curtain is set to world y 0.5 before it is shown. The sequence then lowers it to
            // local -0.5, prepares the components, holds for 1 second, raises it to 0.5 and
            // expands the components.
            curtainTransform.position = new Vector3(curtainTransform.position.x, 0.5f, curtainTransform.position.z);
            curtainTransform.gameObject.SetActive(true);
            DOTween.Sequence()
                .AppendCallback(() => GameAudioController.Instance.PlayCurtainDownSound())
                .Append(curtainTransform.DOLocalMoveY(-0.5f, 0.25f))
                .AppendCallback(() => PrepareExpandComponents())
                .AppendInterval(1f)
                .AppendCallback(() => GameAudioController.Instance.PlayCurtainUpSound())
                .Append(curtainTransform.DOLocalMoveY(0.5f, 0.25f))
                .OnComplete(() => ExpandComponents());
        }
    }
}
