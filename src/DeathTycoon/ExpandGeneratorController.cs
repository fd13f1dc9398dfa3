/*
 * Drives one generator's expansion steps: which steps the generator level allows, which step is
 * shown, which reward may be claimed, and the curtain animation that reveals each step's parts.
 * Init reads the saved indices, reapplies the multipliers of steps already taken, shows or hides
 * child parts and subscribes to level changes. Open, then Expand, advance the shown step, and
 * ClaimReward advances the reward index. Both index setters only move forward, recompute the claim
 * flag and save. A static counter shared by all controllers lets one notification follow them all.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ExpandGeneratorController : BetterBehaviour
    {
        [SerializeField] private Expansion[] _expansions;

        public static bool CanClaimSomeReward => _canClaimSomeRewardCount > 0;
        /// <summary>
        /// Number of controllers whose claim flag is set. Only the CanClaimReward setter and
        /// OnDestroy change it.
        /// </summary>
        private static int _canClaimSomeRewardCount;
        
        public static event Action<bool> OnCanClaimSomeRewardChange;
        public static event Action<ExpandGeneratorController> OnCanClaimRewardChange;
        public static event Action<ExpandGeneratorController, Expansion> OnClaimReward;

        public event Action<bool> OnCanExpandChange;
        public event Action OnCurrentRewardChange;

        public GameFramework.Generators.Generator Generator => _generator;
        public Expansion[] Expansions => _expansions;

        public bool CanExpand => _currentExpansionIndex < _allowedExpansionIndex;
        public bool CanClaimReward
        {
            get => _canClaimReward;
            private set
            {
                // Only real changes touch the shared counter, so it stays at one per controller
                // with a claimable reward. The any-reward event fires only on the 0-to-1 and
                // 1-to-0 transitions: a second controller becoming claimable moves the count from
                // 1 to 2 without an event.
                if (value != _canClaimReward)
                {
                    _canClaimReward = value;
                    OnCanClaimRewardChange?.Invoke(this);
                    if (_canClaimReward)
                    {
                        _canClaimSomeRewardCount++;
                        if (_canClaimSomeRewardCount == 1) OnCanClaimSomeRewardChange?.Invoke(true);
                    }
                    else
                    {
                        _canClaimSomeRewardCount--;
                        if (_canClaimSomeRewardCount == 0) OnCanClaimSomeRewardChange?.Invoke(false);
                    }
                }
            }
        }

        private ExpandGeneratorsModule _context;
        private GameFramework.Generators.Generator _generator;
        
        public int AllowedExpansionIndex => _allowedExpansionIndex;
        /// <summary>
        /// Highest step index whose required level the generator has reached, or -1 when none.
        /// Expansion is possible while the shown step is below it.
        /// </summary>
        private int _allowedExpansionIndex = -1;

        private int _currentExpansionIndex = -1;

        private ExpansionComponent[] _expansionsComponents;

        private int _currentRewardIndex;

        private bool _canClaimReward;

        private void SetCurrentExpansionComponents()
        {
            // Turns on exactly the child parts listed by the shown step and turns off the rest,
            // with no animation.
            for (int i = 0; i < _expansionsComponents.Length; i++)
            {
                _expansionsComponents[i].gameObject.SetActive(
                    _expansions[_currentExpansionIndex].VisibleComponents.Contains(_expansionsComponents[i]));
            }
        }

        private void PrepareExpandComponents()
        {
            // Parts of the shown step are readied for the flash; this only switches on parts that
            // were hidden. Parts not in the step are hidden.
            for (int i = 0; i < _expansionsComponents.Length; i++)
            {
                if (_expansions[_currentExpansionIndex].VisibleComponents.Contains(_expansionsComponents[i]))
                {
                    _expansionsComponents[i].PrepareExpand();
                }
                else
                {
                    _expansionsComponents[i].gameObject.SetActive(false);
                }
            }
        }
        
        private void ExpandComponents()
        {
            ObjectPoolsManager.Instance.SparksPool.Initialize();
            for (int i = 0; i < _expansionsComponents.Length; i++)
            {
                if (_expansions[_currentExpansionIndex].VisibleComponents.Contains(_expansionsComponents[i]))
                {
                    _expansionsComponents[i].Expand();
                }
            }
        }

        public double ClaimReward()
        {
            // Returns 0 and changes nothing when no reward is claimable. Otherwise the currency is
            // added and saved, and the claim event receives the step being rewarded. Only after
            // that does the reward index move on, which recomputes the claim flag.
            if (!CanClaimReward) return 0.0d;
            double reward = _expansions[_currentRewardIndex].CurrencyReward;
            _context.RewardCurrency.Add(reward);
            _context.RewardCurrency.Context.Persistence.SaveAsync();
            OnClaimReward?.Invoke(this, _expansions[_currentRewardIndex]);
            CurrentRewardIndex++;
            OnCurrentRewardChange?.Invoke();
            return reward;
        }
        
        public int CurrentExpansionIndex
        {
            get => _currentExpansionIndex;
            private set
            {
                // Values at or below the current index are ignored, so the index never moves back.
                // Each accepted change is saved at once.
                if (value > _currentExpansionIndex)
                {
                    _currentExpansionIndex = value;
                    // A reward is claimable when the shown step exists, the generator has reached
                    // its level and the reward index is not past it. With shown step 2 and reward
                    // index 2 a reward waits; after a claim raises the reward index to 3, it no
                    // longer does.
                    CanClaimReward = _currentExpansionIndex >= 0
                                  && _currentExpansionIndex < _expansions.Length
                                  && _generator.Level >= _expansions[_currentExpansionIndex].LevelRequired
                                  && !(_currentRewardIndex > _currentExpansionIndex);
                    _context.Persistence.SaveAsync();
                    _context.Persistence.Clear();
                }
            }
        }

        public int CurrentRewardIndex
        {
            get => _currentRewardIndex;
            private set
            {
                if (value > _currentRewardIndex)
                {
                    _currentRewardIndex = value;
                    CanClaimReward = _currentExpansionIndex >= 0
                                     && _currentExpansionIndex < _expansions.Length
                                     && _generator.Level >= _expansions[_currentExpansionIndex].LevelRequired
                                     && !(_currentRewardIndex > _currentExpansionIndex);
                    _context.Persistence.SaveAsync();
                    _context.Persistence.Clear();
                }
            }
        }

        public void OnDestroy()
        {
            // A claimable controller being destroyed lowers the shared counter without raising the
            // change event.
            if (_canClaimReward)
            {
                _canClaimSomeRewardCount--;
            }
        }

        private void Generator_OnLevelChange(uint change)
        {
            // Scans only while no expansion is pending. The scan moves the allowed index forward
            // across consecutive steps whose requirement is now met and stops at the first one
            // still out of reach.
            if (!CanExpand)
            {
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
                    // Once the last step is allowed nothing more can unlock, so the handler
                    // unsubscribes from level changes.
                    if (_allowedExpansionIndex == _expansions.Length - 1)
                    {
                        _generator.OnLevelChange -= Generator_OnLevelChange;
                    }
                    OnCanExpandChange?.Invoke(true);
                }
            }
        }

        public void Init(ExpandGeneratorsModule context, GameFramework.Generators.Generator generator)
        {
            _context = context;
            _generator = generator;
            var allExpansionComponents = GetComponentsInChildren<ExpansionComponent>(true);
            // The first ExpansionComponent found is left out, so part i here is found entry i+1.
            _expansionsComponents = new ExpansionComponent[allExpansionComponents.Length - 1];
            for (int i = 0; i < _expansionsComponents.Length; i++)
            {
                _expansionsComponents[i] = allExpansionComponents[i + 1];
            }

            // Gives each step its index and sets the allowed index to the highest step whose
            // requirement the current level meets.
            for (int i = 0; i < _expansions.Length; i++)
            {
                _expansions[i].Initialize(i);
                if (_expansions[i].LevelRequired <= generator.Level)
                {
                    _allowedExpansionIndex = i;
                }
            }

            var persistenceData = _context.Persistence.Data;
            // Saved state is used only when a save exists with an entry for this generator's
            // index. Otherwise both indices keep their defaults of -1 and 0.
            if (persistenceData.GeneratorExpansionData != null && _generator.Index < persistenceData.GeneratorExpansionData.Length)
            {
                _currentExpansionIndex = persistenceData.GeneratorExpansionData[_generator.Index].CurrentExpansionIndex;
                _currentRewardIndex = persistenceData.GeneratorExpansionData[_generator.Index].CurrentRewardIndex;
                CanClaimReward = _currentExpansionIndex >= 0
                              && _currentExpansionIndex < _expansions.Length
                              && _generator.Level >= _expansions[_currentExpansionIndex].LevelRequired
                              && !(_currentRewardIndex > _currentExpansionIndex);
                // Multipliers of every step up to the saved shown step are applied as one product.
                // For example, steps with 2 and 1.5 at saved index 1 give 3. A product of 1 is not
                // applied.
                double powerMultiplier = 1.0d;
                for (int i = 0; i <= _currentExpansionIndex; i++)
                {
                    powerMultiplier *= _expansions[i].GeneratorPowerMultiplicator;
                }

                if (powerMultiplier != 1.0d)
                {
                    _generator.ImprovePowerMultiplier(powerMultiplier);
                }

                OnCurrentRewardChange?.Invoke();
            }

            if (CanExpand)
            {
                OnCanExpandChange?.Invoke(true);
            }
           
            // Parts for the saved step are shown only if the generator's level is above 0 and a
            // step was opened. Otherwise every part starts hidden.
            if (_generator.Level > 0u && _currentExpansionIndex >= 0)
            {
                SetCurrentExpansionComponents();
            }
            else
            {
                for (int i = 0; i < _expansionsComponents.Length; i++)
                {
                    _expansionsComponents[i].gameObject.SetActive(false);
                }
            }

            if (_allowedExpansionIndex < _expansions.Length)
            {
                _generator.OnLevelChange += Generator_OnLevelChange;
            }
        }
        
        /// <summary>
        /// Takes the first step: it shows step 0 and raises the curtain over the new parts. Like
        /// Expand, it applies the step's power multiplier, once: a step kept over a prestige is
        /// applied on load.
        /// </summary>
        public void Open(SpriteRenderer curtainRenderer, SpriteRenderer curtainIconRenderer)
        {
            bool firstOpen = _currentExpansionIndex < 0;
            // Has no effect when a step is already shown, because the setter only moves forward.
            CurrentExpansionIndex = 0;
            if (firstOpen)
                _generator.ImprovePowerMultiplier(_expansions[0].GeneratorPowerMultiplicator);
            // When the shown step is the last allowed one, listeners learn that no further
            // expansion is available.
            if (_currentExpansionIndex == _allowedExpansionIndex)
            {
                OnCanExpandChange?.Invoke(false);
            }

            var curtainTransform = curtainRenderer.transform.parent;
            PrepareExpandComponents();
            // The curtain rises over 0.25 seconds. Only when it finishes are the curtain hidden,
            // the icon shown and the readied parts flashed.
            curtainTransform.DOLocalMoveY(0.5f, 0.25f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                curtainIconRenderer.gameObject.SetActive(true);
                curtainTransform.gameObject.SetActive(false);
                ExpandComponents();
            });
            GameAudioController.Instance.PlayCurtainUpSound();
        }

        public void Expand(SpriteRenderer curtainRenderer)
        {
            CurrentExpansionIndex++;
            if (_currentExpansionIndex == _allowedExpansionIndex)
            {
                OnCanExpandChange?.Invoke(false);
            }

            _generator.ImprovePowerMultiplier(_expansions[_currentExpansionIndex].GeneratorPowerMultiplicator);
            Transform curtainTransform = curtainRenderer.transform.parent;
            // The curtain is placed at its raised height and made visible. The sequence then
            // lowers it, swaps in the new step's parts behind it, waits one second, raises it and
            // flashes the new parts.
            curtainTransform.position  = new Vector3(curtainTransform.position.x, 0.5f, curtainTransform.position.z);
            curtainTransform.gameObject.SetActive(true);
            DOTween.Sequence()
                .AppendCallback(GameAudioController.Instance.PlayCurtainDownSound)
                .Append(curtainTransform.DOLocalMoveY(-0.5f, 0.25f))
                .AppendCallback(PrepareExpandComponents)
                .AppendInterval(1.0f)
                .AppendCallback(GameAudioController.Instance.PlayCurtainUpSound)
                .Append(curtainTransform.DOLocalMoveY(0.5f, 0.25f))
                .OnComplete(ExpandComponents);
        }
    }

}
