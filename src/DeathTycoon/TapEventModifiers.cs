/*
 * Groups tap-event improvements for saving: a power multiplier starting at 1 and three float
 * increments starting at 0 for chance, event duration and wait duration. MessagePack keys 0 to 3
 * fix each field's slot, so changing a key changes how saved data maps back onto it.
 */
using MessagePack;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [Serializable, MessagePackObject]
    public class TapEventModifiers
    {
        private float _chanceIncrement;
        private float _durationIncrement;
        private float _waitDurationIncrement;
        private double _powerMultiplier = 1d;

        [Key(0)]
        public double PowerMultiplier
        {
            get => _powerMultiplier;
            set => _powerMultiplier = value;
        }

        [Key(1)]
        public float DurationIncrement
        {
            get => _durationIncrement;
            set => _durationIncrement = value;
        }

        [Key(2)]
        public float ChanceIncrement
        {
            get => _chanceIncrement;
            set => _chanceIncrement = value;
        }

        [Key(3)]
        public float WaitDurationIncrement
        {
            get => _waitDurationIncrement;
            set => _waitDurationIncrement = value;
        }
    }
}
