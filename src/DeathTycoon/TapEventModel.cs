/*
 * Configures one tap event as an asset: its key, type, tap factor, selection weight, wait and play
 * durations, video multiplier, art, sound, screen and unlock condition. The two types pay either
 * soft currency on every tap or a per-tap chance at one unit of hard currency. Localized texts are
 * looked up with keys built from the event key. The best tap count lives here at runtime and only
 * rises, and improvement values accumulate in private fields.
 */
using System;
using com.RalleVel.GameFramework;
using FMODUnity;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Tap Event/Tap Event")]
    public class TapEventModel : SerializedScriptableObject
    {
        public enum ETapEventType
        {
            SoftCurrencyIncome,
            HardCurrencyChance
        }
        
        [SerializeField] private string _key;
        
        [SerializeField] private ETapEventType _type;
        /// <summary>
        /// Soft income multiplies this by total power per second; the chance type uses it directly
        /// as the win probability.
        /// </summary>
        [SerializeField] private float _tapFactor;

        /// <summary>
        /// A relative weight for the controller's random pick, not a probability: weights 1 and 3
        /// give shares of 25% and 75%.
        /// </summary>
        [SerializeField] private float _chance;
        [SerializeField] private float _waitDuration;
        [SerializeField] private float _eventDuration;
        /// <summary>
        /// Total factor a watched video brings the reward to; the default 2 doubles it.
        /// </summary>
        [SerializeField] private float _videoRewardMultiplier = 2f;
        
        [SerializeField] private Sprite _characterSprite;
        [SerializeField] private Sprite _noticeIcon;

        [SerializeField] private string _analyticsKey;
        [SerializeField, EventRef] private string _hitSoundKey;

        [SerializeField] private ViewManager.EScreen _screen;
        
        [SerializeField] private ICondition _unlockCondition;
        
        private float _chanceIncrement;
        private float _eventDurationIncrement;
        private float _waitDurationIncrement;

        private double _powerMultiplier = 1d;

        /// <summary>
        /// Not serialized; the controller fills it from save data during setup and EndEvent raises
        /// it.
        /// </summary>
        private int _record;
        
        public string Key => _key;
        
        /// <summary>
        /// A key of Boxing would look up TapEvent.Boxing.Name; the other texts follow the same
        /// pattern.
        /// </summary>
        public string Name => ScriptLocalization.Get($"TapEvent.{_key}.Name");

        public string Description => ScriptLocalization.Get($"TapEvent.{_key}.Description");

        public string Info => ScriptLocalization.Get($"TapEvent.{_key}.Info");
        
        public string Sentence => ScriptLocalization.Get($"TapEvent.{_key}.Sentence");

        public string RewardTitle => ScriptLocalization.Get($"TapEvent.{_key}.RewardTitle");
        
        public ETapEventType Type => _type;
        public float TapFactor => _tapFactor;

        public float Chance => _chance;
        
        public float WaitDuration => _waitDuration;

        public float EventDuration => _eventDuration;
        public float VideoRewardMultiplier => _videoRewardMultiplier;
        
        public Sprite CharacterSprite => _characterSprite;
        public Sprite NoticeIcon => _noticeIcon;
        
        public string NoticeMessage => ScriptLocalization.Get($"TapEvent.{_key}.Notice");

        public int Record
        {
            get => _record;
            // Values not above the current record are ignored, so an equal or lower count never
            // overwrites it.
            set
            {
                if (value > _record)
                {
                    _record = value;
                }
            }
        }

        public string AnalyticsKey => _analyticsKey;
        
        public string HitSoundKey => _hitSoundKey;

        public ViewManager.EScreen Screen => _screen;

        public ICondition UnlockCondition => _unlockCondition;

        /// <summary>
        /// Multiplies, so calls compound: two calls with 1.5 make the multiplier 2.25.
        /// </summary>
        public void ImprovePowerMultiplier(double multiplier)
        {
            _powerMultiplier *= multiplier;
        }

        /// <summary>
        /// Adds the value to the running sum: 0.1 twice gives 0.2; the duration and wait increments
        /// below work the same way.
        /// </summary>
        public void ImproveChanceIncrement(float multiplier)
        {
            _chanceIncrement += multiplier;
        }

        public void ImproveEventDurationIncrement(float multiplier)
        {
            _eventDurationIncrement += multiplier;
        }
        
        public void ImproveWaitDurationIncrement(float multiplier)
        {
            _waitDurationIncrement += multiplier;
        }
    }
}
