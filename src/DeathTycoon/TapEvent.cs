/*
 * Runs one instance of a tap event from its model. ActivateEvent fixes the per-tap value,
 * StartEvent announces the start, and each Tap adds to a running count and reward. EndEvent pays
 * the reward into the matching currency and stores a new tap record, and ApplyVideoReward can
 * multiply the payout afterwards. Static events let views follow start, tap and end of any
 * instance, and the FMOD hit-sound instance is created with the object and released in EndEvent
 * and in the finalizer.
 */
using System;
using com.RalleVel.GameFramework;
using FMOD.Studio;
using FMODUnity;
using I2.Loc;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TapEvent
    {
        public static event Action<TapEvent> OnEventStart;
        public static event Action<TapEvent> OnTap;
        public static event Action<TapEvent> OnEventEnd;

        private TapEventModel _model;
        private TapEventsModule _context;

        private double _tapValue;
        /// <summary>
        /// Built once from the tap value at the time of its first read.
        /// </summary>
        private string _tapValueDescription;

        private int _tapsCounter;
        private double _tapsReward;
        private EventInstance _hitSoundEvent;

        public TapEvent(TapEventModel model, TapEventsModule context)
        {
            _model = model;
            _context = context;
            
            _hitSoundEvent = FMODUnity.RuntimeManager.CreateInstance(_model.HitSoundKey);
        }

        public TapEventModel Model
        {
            get => _model;
            set => _model = value;
        }
        
        public double TapValue => _tapValue;
        
        public string TapValueDescription
        {
            get
            {
                // Null or empty means not built yet; a type with no case leaves it null, so it is
                // tried again on every read.
                if (string.IsNullOrEmpty(_tapValueDescription))
                {
                    switch (_model.Type)
                    {
                        case TapEventModel.ETapEventType.SoftCurrencyIncome:
                            _tapValueDescription = string.Format(ScriptLocalization.Get("TapEvent.SoftCurrencyIncome.RewardInfo"), 
                                _tapValue.FormatWithSuffix(false));
                            break;
                        case TapEventModel.ETapEventType.HardCurrencyChance:
                            // The chance is a fraction shown as a whole percent, truncated: a tap
                            // value of 0.055 gives 5.
                            _tapValueDescription = string.Format(ScriptLocalization.Get("TapEvent.HardCurrencyChance.RewardInfo"), 
                                (int) (_tapValue * 100));
                            break;
                    }
                }

                return _tapValueDescription;
            }
        }

        public int TapsCounter => _tapsCounter;

        public double TapsReward => _tapsReward;

        public EventInstance HitSoundEvent => _hitSoundEvent;

        /// <summary>
        /// Must run before Tap: until then the tap value stays 0, so every tap pays nothing.
        /// </summary>
        public void ActivateEvent()
        {
            switch (_model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    // Soft income per tap is total power per second times the tap factor, never
                    // below 1: power 40 with factor 0.5 pays 20 a tap, power 1 with factor 0.5
                    // pays 1.
                    _tapValue = Math.Max(1, _context.Generators.Controller.TotalPowerPerSecond * _model.TapFactor);
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _tapValue = _model.TapFactor;
                    break;
            }
        }

        public void StartEvent()
        {
            OnEventStart?.Invoke(this);
        }

        public double Tap()
        {
            _tapsCounter++;

            double prize = 0d;

            if (_model.Type == TapEventModel.ETapEventType.HardCurrencyChance)
            {
                // A tap wins one unit with probability near the tap value: with 0.1, about one tap
                // in ten pays 1.
                if (UnityEngine.Random.Range(0f, 1f) < _tapValue)
                {
                    prize = 1d;
                }
            }
            else
            {
                prize = _tapValue;
            }

            // This adds the prize, so for the chance type the total grows by
            // the number of winning taps.
            _tapsReward += prize;
            
            OnTap?.Invoke(this);
            
            return prize;
        }

        public void EndEvent()
        {
            // Only a run beating the stored record saves it, and it saves at once through this
            // module's persistence, with Clear called right after SaveAsync.
            if (_tapsCounter > _model.Record)
            {
                _model.Record = _tapsCounter;

                _context.Persistence.SaveAsync();
                _context.Persistence.Clear();
            }

            switch (_model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    // The whole run's reward is paid once here; taps only accumulate it.
                    _context.SoftCurrency.Add(_tapsReward);
                    _context.SoftCurrency.Context.Persistence.SaveAsync();
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _context.HardCurrency.Add(_tapsReward);
                    _context.HardCurrency.Context.Persistence.SaveAsync();
                    break;
            }

            OnEventEnd?.Invoke(this);

            _hitSoundEvent.release();
        }

        /// <summary>
        /// Adds only the extra (multiplier - 1) share on top of what EndEvent pays, then scales the
        /// stored reward to the total: a reward of 50 with multiplier 2 adds 50 more and becomes
        /// 100.
        /// </summary>
        public void ApplyVideoReward()
        {
            switch (_model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    _context.SoftCurrency.Add(_tapsReward * (_model.VideoRewardMultiplier - 1));
                    _context.SoftCurrency.Context.Persistence.SaveAsync();
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _context.HardCurrency.Add(_tapsReward * (_model.VideoRewardMultiplier - 1));
                    _context.HardCurrency.Context.Persistence.SaveAsync();
                    break;
            }

            _tapsReward *= _model.VideoRewardMultiplier;
        }

        /// <summary>
        /// Releases the sound instance when the object is collected.
        /// </summary>
        ~TapEvent()
        {
            _hitSoundEvent.release();
        }
    }
}
