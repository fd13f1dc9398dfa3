/*
 * Spawns elements at random intervals. Init sums the weights of unlocked models and tracks locked
 * ones through their unlock conditions. PrepareInvoke schedules InvokeElement after a wait between
 * the min and max times. Each InvokeElement picks a weighted model, instantiates a random prefab
 * variant, sets it up and schedules the next one. Setup must run before Init, since Init reads the
 * module manager through _context.
 */
using UnityEngine;
using UnityEngine.UI;
using MEC;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using System.Collections.Generic;

namespace com.RalleVel.DeathTycoon
{
    public class DynamicInteractiveElementsController : MonoBehaviour
    {
        [SerializeField] private DynamicInteractiveElementModel[] _elementsModels;
        [SerializeField] private float _waitingMinTime;
        [SerializeField] private float _waitingMaxTime;

        private DynamicInteractiveElementsModule _context;
        /// <summary>
        /// Sum of weights of unlocked models; locked weights are added when they unlock.
        /// </summary>
        private float _totalChances;
        private DynamicInteractiveElementModel _currentElement;
        private double _currentReward;
        /// <summary>
        /// Pending unlock controllers mapped to their models; null when nothing is locked.
        /// </summary>
        private Dictionary<IConditionController, DynamicInteractiveElementModel> _lockedElements;

        /// <summary>
        /// Weighted pick that subtracts each unlocked weight from the remaining total and takes the
        /// first model where the roll reaches it. With A=1, B=3 and a roll of 2.5, the total falls
        /// to 3 after A (miss) and to 0 after B (hit); A wins only on rolls from 3 to 4.
        /// </summary>
        private void InvokeElement()
        {
            DynamicInteractiveElementModel randomModel = null;
            var total = _totalChances;
            var random = UnityEngine.Random.Range(0, _totalChances);
            for (int i = 0; i < _elementsModels.Length; i++)
            {
                // Locked weights are not in the total, so they are also not subtracted.
                if (_lockedElements != null && _lockedElements.ContainsValue(_elementsModels[i]))
                {
                    continue;
                }

                total -= _elementsModels[i].Chances;
                if (random >= total)
                {
                    randomModel = _elementsModels[i];
                    break;
                }
            }
            // Null when no unlocked model exists; the loop then just reschedules.
            if (randomModel != null)
            {
                // With zero income a soft reward would be zero, so the spawn is retried later with
                // a fresh pick.
                if (randomModel.RewardType == DynamicInteractiveElementModel.ERewardType.SoftCurrency && _context.Generators.Controller.TotalPowerPerSecond == 0)
                {
                    Timing.CallDelayed(UnityEngine.Random.Range(_waitingMinTime, _waitingMaxTime), InvokeElement, gameObject);
                    // The delayed retry continues the cycle, so returning here avoids a second
                    // schedule.
                    return;
                }
                var randomIndex = UnityEngine.Random.Range(0, randomModel.PossibleDynamicInteractiveElementsPrefabs.Length);
                var element = Instantiate(randomModel.PossibleDynamicInteractiveElementsPrefabs[randomIndex]);

                element.Setup(_context, randomModel);
            }

            PrepareInvoke();
        }

        private void PrepareInvoke()
        {
            // Tied to gameObject, so pending spawns stop when the controller is destroyed.
            Timing.CallDelayed(UnityEngine.Random.Range(_waitingMinTime, _waitingMaxTime), InvokeElement, gameObject);
        }

        public void Setup(DynamicInteractiveElementsModule context)
        {
            _context = context;
        }

        public void Init()
        {
            for (int i = 0; i < _elementsModels.Length; i++)
            {
                if (_elementsModels[i].UnlockCondition != null)
                {
                    var unlockCondition = _elementsModels[i].UnlockCondition.GetController(_context.ModulesManager);
                    // Checked once at start; conditions already met are counted and disposed at
                    // once.
                    if (unlockCondition.Check())
                    {
                        _totalChances += _elementsModels[i].Chances;
                        unlockCondition.Dispose();
                    }
                    else
                    {
                        if (_lockedElements == null)
                        {
                            _lockedElements = new Dictionary<IConditionController, DynamicInteractiveElementModel>();
                        }
                        _lockedElements.Add(unlockCondition, _elementsModels[i]);
                        // The model joins the pool when this controller reports completion.
                        unlockCondition.OnComplete += UnlockCondition_OnComplete;
                    }
                }
                else
                {
                    _totalChances += _elementsModels[i].Chances;
                }
            }
            PrepareInvoke();
        }

        private void UnlockCondition_OnComplete(IConditionController unlockCondition)
        {
            unlockCondition.OnComplete -= UnlockCondition_OnComplete;
            // Adds the model's weight, drops the entry, nulls the map when empty and disposes the
            // controller.
            _totalChances += _lockedElements[unlockCondition].Chances;
            _lockedElements.Remove(unlockCondition);
            if (_lockedElements.Count == 0) { _lockedElements = null; }
            unlockCondition.Dispose();
        }
    }
}
