/*
 * Runs one flying, tappable element from spawn to removal. Setup puts it just past one screen edge
 * at a random height and starts a DOTween sequence. The sequence moves it across the screen, bobs
 * it up and down and flips its facing on each horizontal leg, then destroys it when the flight
 * ends. While it flies, it listens to the shared input module, and a touch-down on its graphic
 * runs Interact. Interact plays the Explode animation, and when that ends the element adds its
 * reward to currency and may offer an ad multiplier. It then shows the reward effect and raises
 * OnTakeReward before destroying itself.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using DG.Tweening;
using MEC;
using FMOD.Studio;
using FMODUnity;
using com.RalleVel.GameFramework;
using Spine;
using Spine.Unity;

namespace com.RalleVel.DeathTycoon
{
    public class DynamicInteractiveElement : BetterBehaviour
    {
        /// <summary>
        /// Raised in Interact before the Explode animation starts.
        /// </summary>
        public static event Action<DynamicInteractiveElement> OnTap;
        /// <summary>
        /// The element stays alive until the supplied callback runs, because
        /// ShowRewardEffectAndKill is only reached from it; passing true applies the ad multiplier.
        /// </summary>
        public static event Action<DynamicInteractiveElement, Action<bool>> OnAdReward;
        /// <summary>
        /// Raised from ShowRewardEffectAndKill after the reward is added and the effect is started,
        /// not after the effect finishes.
        /// </summary>
        public static event Action<DynamicInteractiveElement> OnTakeReward;

        /// <summary>
        /// Cached once and shared by every instance; read through the Input property.
        /// </summary>
        private static BetterInputModule _input;

        [SerializeField] private string _key;
        /// <summary>
        /// Read as a min/max range for the local y that Setup picks at spawn.
        /// </summary>
        [SerializeField, MinMaxSlider(-12f, -1.2f)] private Vector2 _originPosition;
        /// <summary>
        /// Added to half the visible world width so the graphic spawns fully off-screen.
        /// </summary>
        [SerializeField] private float _graphicWidth;
        [SerializeField] private SkeletonAnimation _animator;

        [SerializeField] private float _flyDuration = 10;
        [SerializeField] private Ease _flyCurve = Ease.Linear;
        /// <summary>
        /// Horizontal yoyo legs: 1 crosses once, 2 crosses and returns, and so on.
        /// </summary>
        [SerializeField] private int _flyLoops = 1;

        [SerializeField] private float _zigZagDuration = 1;
        [SerializeField] private float _zigZagAmplitude = .2f;
        [SerializeField] private Ease _zigZagCurve = Ease.InOutSine;

        [SerializeField] private CurrencyTextEffect _currencyEffect;

        [SerializeField, EventRef] private string _explossionSoundKey;

        private DynamicInteractiveElementsModule _context;
        private string _name;
        private Transform _animatorTransform;
        private Sequence _moveTweener;
        private DynamicInteractiveElementModel _model;
        /// <summary>
        /// Distance from the centre to the spawn and target x; its sign sets the direction, with
        /// the start at -_xOffset and the end at +_xOffset.
        /// </summary>
        private float _xOffset;
        private bool _fromLeft;
        private double _reward;
        /// <summary>
        /// Captured before the animator object is destroyed so the currency explosion still has an
        /// origin.
        /// </summary>
        private Vector3 _killPosition;
        private EventInstance _explossionSoundEvent;

        private static BetterInputModule Input
        {
            get
            {
                if (_input == null)
                {
                    // The explicit cast throws if the current input module is not a
                    // BetterInputModule.
                    _input = (BetterInputModule)EventSystem.current.currentInputModule;
                }

                return _input;
            }
        }

        public string Key => _key;
        public DynamicInteractiveElementModel Model => _model;
        public string Name
        {
            get
            {
                // An empty localization result is not cached, so the lookup repeats on the next
                // read.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = I2.Loc.ScriptLocalization.Get($"DynamicInteractiveElement.{_key}.Name");
                }

                return _name;
            }
        }
        public double Reward { get => _reward; set => _reward = value; }
        public EventInstance ExplossionSoundEvent => _explossionSoundEvent;

        private void Start()
        {
            // Created once per element and released in OnDestroy.
            _explossionSoundEvent = RuntimeManager.CreateInstance(_explossionSoundKey);
        }

        private void OnDestroy()
        {
            _explossionSoundEvent.release();
            // Removes the handler if the element is destroyed untapped, so the static input module
            // stops calling into it.
            if (_input != null)
            {
                _input.OnProcess -= Input_OnProcess;
            }
        }

        private void Explode()
        {
            _killPosition = _animatorTransform.position;
            // On completion the move tween is stopped and only the animator child is destroyed;
            // the root object stays for the reward effect and is removed later by Kill.
            _animator.AnimationState.SetAnimation(0, "Explode", false).Complete += (TrackEntry trackEntry) =>
            {
                if (_moveTweener != null)
                {
                    _moveTweener.Kill();
                }

                Destroy(_animator.gameObject);
                TakeReward();
            };

        }

        private void Kill()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// For currency rewards, Kill runs from the text effect's completion callback, so the
        /// object lives until that effect ends.
        /// </summary>
        private void ShowRewardEffectAndKill()
        {
            switch (_model.RewardType)
            {
                case DynamicInteractiveElementModel.ERewardType.SoftCurrency:
                    _context.EconomyView.SoftCurrencyExplossion(_reward, _killPosition);
                    _currencyEffect.Play($"<sprite name=SoftCurrency>{_reward.FormatWithSuffix()}", () =>
                    {
                        Kill();
                    });
                    break;
                case DynamicInteractiveElementModel.ERewardType.HardCurrency:
                    _context.EconomyView.HardCurrencyExplossion(_reward, _killPosition);
                    _currencyEffect.Play($"<sprite name=HardCurrency>{_reward.FormatWithSuffix()}", () =>
                    {
                        Kill();
                    });
                    break;
                default:
                    Kill();
                    break;
            }

            OnTakeReward?.Invoke(this);
        }

        private void TakeReward()
        {
            switch (_model.RewardType)
            {
                case DynamicInteractiveElementModel.ERewardType.SoftCurrency:
                    TakeSoftCurrencyReward();
                    break;
                case DynamicInteractiveElementModel.ERewardType.HardCurrency:
                    TakeHardCurrencyReward();
                    break;
            }
        }

        private void TakeSoftCurrencyReward()
        {
            // Soft reward scales with current income, e.g. 50 power/s × multiplier 30 = 1500,
            // added at once, before any ad offer.
            _reward = _context.Generators.Controller.TotalPowerPerSecond * _model.RewardMultiplier;
            _context.SoftCurrency.Add(_reward);
            // The delay is tied to gameObject, so it is dropped if the element is destroyed first.
            Timing.CallDelayed(.1f, () =>
            {
                // An ad is offered only when a listener exists and the roll beats the chance, e.g.
                // chance 0.25 hits about one tap in four.
                if (OnAdReward != null && UnityEngine.Random.value < _model.AdMultiplierChance)
                {
                    OnAdReward.Invoke(this, RewardView_SoftCurrency_OnCloseEnd);
                }
                else
                {
                    ShowRewardEffectAndKill();
                }
            }, gameObject);
        }

        private void TakeHardCurrencyReward()
        {
            // Integer Random.Range excludes the max, so min 5 and max 10 give 5 to 9.
            _reward = UnityEngine.Random.Range(_model.RewardMinValue, _model.RewardMaxValue);
            _context.HardCurrency.Add(_reward);
            if (OnAdReward != null && UnityEngine.Random.value < _model.AdMultiplierChance)
            {
                OnAdReward(this, RewardView_HardCurrency_OnCloseEnd);
            }
            else
            {
                ShowRewardEffectAndKill();
            }
        }

        /// <summary>
        /// Returns whether other input handling should continue; touching the graphic sets it false
        /// so the touch is consumed here. A touch-down also runs Interact, which removes this
        /// handler.
        /// </summary>
        private bool Input_OnProcess(ref bool active)
        {
            if (active)
            {
                active = !Singleton<PointerInputController>.Instance.IsTouched(_animatorTransform);
                if (Singleton<PointerInputController>.Instance.IsTouchedDown(_animatorTransform))
                {
                    Interact();
                }
            }

            return active;
        }

        private void RewardView_SoftCurrency_OnCloseEnd(bool confirm)
        {
            if (confirm)
            {
                // The base reward is already added, so only the extra part is added: reward 1500
                // with multiplier 3 adds 3000, and _reward becomes 4500 for display.
                _context.SoftCurrency.Add(_reward * (_model.AdMultiplierValue - 1));
                _reward *= _model.AdMultiplierValue;
            }

            ShowRewardEffectAndKill();
        }

        private void RewardView_HardCurrency_OnCloseEnd(bool confirm)
        {
            if (confirm)
            {
                _context.HardCurrency.Add(_reward * (_model.AdMultiplierValue - 1));
                _reward *= _model.AdMultiplierValue;
            }

            ShowRewardEffectAndKill();
        }


        public void Setup(DynamicInteractiveElementsModule context, DynamicInteractiveElementModel model)
        {
            _context = context;
            _model = model;

            _animatorTransform = _animator.transform;

            Camera cam = Camera.main;
            // Half the visible world width plus the graphic width, e.g. size 5 at 1080x1920 gives
            // 5 × 0.5625 + 1 = 3.8125.
            _xOffset = cam.orthographicSize * cam.pixelWidth / cam.pixelHeight + _graphicWidth;

            // Coin flip for the flight direction.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                _xOffset = -_xOffset;
            };

            var y = UnityEngine.Random.Range(_originPosition.x, _originPosition.y);

            Transform.localPosition = new Vector3(-_xOffset, y, -5);

            // The start is on the right when the offset is negative, so the graphic is turned 180°
            // to face left.
            if (_xOffset < 0)
            {
                _animator.transform.localRotation = Quaternion.Euler(0, 180, 0);
            }

            // Vertical bob joined with the horizontal flight; all horizontal legs complete before
            // Kill runs.
            _moveTweener = DOTween.Sequence()
                .Append(Transform.DOLocalMoveY(y + _zigZagAmplitude, _zigZagDuration).SetEase(_zigZagCurve).SetLoops(-1, LoopType.Yoyo))
                .Join(Transform.DOLocalMoveX(_xOffset, _flyDuration).SetEase(_flyCurve).SetLoops(_flyLoops, LoopType.Yoyo).OnStepComplete(() =>
                {
                    // The quaternion y component is 0 at 0° and 1 at 180°, so testing it against 0
                    // toggles the facing on each leg.
                    _animator.transform.localRotation = Quaternion.Euler(0, _animator.transform.localRotation.y == 0 ? 180 : 0, 0);
                })
                .OnComplete(() =>
                {
                    Kill();
                }))
                ;

            // Subscribed last, after the transform and tween exist, so a tap never finds the
            // element half set up.
            Input.OnProcess += Input_OnProcess;
        }

        /// <summary>
        /// Unsubscribing before Explode stops a second tap from exploding the element again.
        /// </summary>
        public void Interact()
        {
            Singleton<GameAudioController>.Instance.PlaySound(_explossionSoundEvent);
            Input.OnProcess -= Input_OnProcess;
            OnTap?.Invoke(this);
            Explode();
        }
    }
}
