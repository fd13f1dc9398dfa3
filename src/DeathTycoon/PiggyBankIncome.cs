/*
 * Gives the piggy bank a fixed amount of currency each time a configured condition completes. Init
 * creates a controller for the condition from the modules manager and subscribes to it. The
 * completion handler adds the amount and resets the controller so it can fire again. Dispose
 * unsubscribes and disposes the controller, and does nothing if Init never ran.
 */
using System;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    public class PiggyBankIncome
    {
        [SerializeField]
        private ICondition _incomeCondition = null;

        [SerializeField]
        private int _currencyIncome = 0;

        private PiggyBankController _controller = null;
        private IConditionController _conditionController = null;

        public ICondition IncomeCondition { get => _incomeCondition; }
        public int CurrencyIncome { get => _currencyIncome; }

        public void Init(PiggyBankModule context)
        {
            // Init needs the module's Controller to be set, because completions call into it.
            _controller = context.Controller;

            _conditionController = _incomeCondition.GetController(context.ModulesManager);
            _conditionController.OnComplete += ConditionController_OnComplete;
        }

        private void ConditionController_OnComplete(IConditionController conditionController)
        {
            _controller.AddCurrency(_currencyIncome);
            // Resetting re-arms the condition, so it can complete and add currency again.
            _conditionController.Reset();
        }

        public void Dispose()
        {
            if (_conditionController != null)
            {
                _conditionController.OnComplete -= ConditionController_OnComplete;
                _conditionController.Dispose();
            }
        }
    }
}
