/*
 * Mission condition data for buying generator improvements. It holds an equation for how many
 * purchases are needed and an optional generator index, chosen in the editor from a dropdown. A
 * negative index (the default, -1) yields a controller that counts improvements on any target. Any
 * other value yields one that counts only that generator's improvements.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    [Serializable]
    public class ImproveGeneratorPurchaseCondition : ICondition
    {
        [SerializeField] private IEquation _upgradesNeededEquation;
        [SerializeField, HorizontalGroup("GeneratorsList"), ValueDropdown("GeneratorsList")] 
        private int _generatorIndex = -1;

        public IEquation UpgradesNeededEquation => _upgradesNeededEquation;
        public int GeneratorIndex => _generatorIndex;

        public IConditionController GetController(ModulesManager gameManager)
        {
            if (_generatorIndex < 0)
                return new AllImproveGeneratorsPurchaseConditionController(this, gameManager);
            else
                return new ImproveGeneratorPurchaseConditionController(this, gameManager);
        }

        /// <summary>
        /// Resume overload: it passes the saved goal and progress so they are not recomputed.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            if (_generatorIndex < 0)
                return new AllImproveGeneratorsPurchaseConditionController(this, gameManager, completeValue, progress);
            else
                return new ImproveGeneratorPurchaseConditionController(this, gameManager, completeValue, progress);
        }
    }
}
