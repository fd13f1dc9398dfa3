/*
 * Settings for one expansion step: the generator level it needs, its currency reward, the power
 * multiplier it applies, its icons and the child parts visible while it is shown. Index stays -1
 * until Initialize receives the step's position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [Serializable]
    public class Expansion
    {
        [SerializeField] private double _levelRequired;
        [SerializeField] private double _currencyReward;
        [SerializeField] private double _generatorPowerMultiplicator;
        [SerializeField] private Sprite _achievedIcon;
        [SerializeField] private Sprite _lockedIcon;
        /// <summary>
        /// The controller checks this list with Contains to decide which parts each step shows.
        /// </summary>
        [SerializeField] private List<ExpansionComponent> _visibleComponents;
        
        
        public double LevelRequired => _levelRequired;
        public double CurrencyReward => _currencyReward;
        public double GeneratorPowerMultiplicator => _generatorPowerMultiplicator;

        public List<ExpansionComponent> VisibleComponents => _visibleComponents;

        public int Index => _index;
        private int _index = -1;

        public Sprite AchievedIcon => _achievedIcon;
        public Sprite LockedIcon => _lockedIcon;
        
        public void Initialize(int index)
        {
            _index = index;
        }
    }
}
