/*
 * Drives one generator's world-space panel. At level 0 it shows a purchase canvas; once owned it
 * shows level, power, a collect countdown or constant-rate bar, a milestone progress slider, and
 * an upgrade, boost-upgrade or expand button. Init stores the context and generator, builds the
 * layout, sets sorting orders, does a first refresh, and only then subscribes to generator,
 * progression, currency and localization events. Those handlers funnel into SetLevelValues,
 * SetUpgradeValues, SetButtonInteractable and SetCollect. _currentButton is shared state: it
 * records whether the plain or the boost upgrade button is live, for Upgrade and the expand toggle
 * to use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MEC;
using I2.Loc;
using DG.Tweening;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon {
    /// <summary>
    /// This class controls a (Unity) gui panel for handling a generator
    /// </summary>
    [RequireComponent(typeof(SpriteMask))]
    public class GeneratorPanel : BetterBehaviour {
        #region Editor
        [BoxGroup("Purchase Canvas")]
        [SerializeField]
        Canvas _purchaseCanvas;

        [BoxGroup("Purchase Canvas")]
        [SerializeField]
        TMP_Text _purchaseNameText;

        [BoxGroup("Purchase Canvas")]
        [SerializeField]
        Image _purchaseIconImage;

        [BoxGroup("Purchase Canvas")]
        [SerializeField]
        Button _purchaseButton;

        [BoxGroup("Purchase Canvas")]
        [SerializeField]
        TMP_Text _purchaseCostText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Canvas _ownedCanvas;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Image _iconImage;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Slider _levelSlider;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        RectTransform _levelSliderFillArea;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        RectTransform _levelSliderCompletedArea;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _levelText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _levelInfoText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _powerText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _upgradeInfoText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _upgradeCostText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Button _upgradeButton;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Button _expandButton;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _boostUpgradeInfoText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _boostUpgradeCostText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Button _boostUpgradeButton;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Slider _nextCollectSlider;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Image _nextCollectSliderFillArea;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        Image _nextCollectSliderFillImage;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        RectTransform _nextCollectConstantFillArea;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        TMP_Text _nextCollectText;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        RectTransform _collectPanel;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        ParticleSystemRenderer _collectParticles;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        SpriteRenderer _curtainRenderer;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        SpriteRenderer _curtainIconRenderer;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        ParticleSystem _levelMultiplierParticlesSystem;

        [BoxGroup("Owned Canvas")]
        [SerializeField]
        SpriteRenderer _levelMultiplierFlashRenderer;
        #endregion Editor

        #region View
        /// <summary>
        /// Set in Init, and read by nearly every method for the generator modules, the expand
        /// controllers and the purchase currency view, so Init must run before any other member is
        /// used.
        /// </summary>
        GeneratorsView _context;
        CurrencyView _collectCurrencyView;
        Transform _layout;
        /// <summary>
        /// Taken from ExpandGeneratorsModule.Controllers by this generator's Index in Init, and
        /// reparented under this panel.
        /// </summary>
        ExpandGeneratorController _expandGenerator;
        Generator _generator;
        #endregion View

        #region Model
        /// <summary>
        /// Last amount passed to Generator_OnCurrencyCollect, so the formatted floating text is
        /// rebuilt only when the amount differs from the previous collect.
        /// </summary>
        double _currencyCache;
        string _softCurrencyFormatted;
        /// <summary>
        /// Set by SetUpgradeValues to whichever upgrade button is shown; Building_OnCanExpandChange
        /// re-shows it when expansion becomes unavailable, and Upgrade compares against it to pick
        /// the boost sound.
        /// </summary>
        Button _currentButton;
        /// <summary>
        /// Guard for LevelMultiplierEffect: true from the start of the effect until the particles
        /// are hidden 2 seconds later, so triggers in between are ignored.
        /// </summary>
        bool _levelMultiplierEffectActive;
        #endregion Model

        #region Getters
        public Canvas PurchaseCanvas { get { return _purchaseCanvas; } }
        public Button PurchaseButton { get { return _purchaseButton; } }
        public Canvas OwnedCanvas { get { return _ownedCanvas; } }
        public Button UpgradeButton { get { return _upgradeButton; } }
        public Generator Generator { get { return _generator; } }
        public Transform Layout { get { return _layout; } }
        public ExpandGeneratorController Building { get { return _expandGenerator; } }
        public ParticleSystemRenderer CollectParticles { get { return _collectParticles; } }
        public SpriteRenderer CurtainRenderer { get { return _curtainRenderer; } }
        public SpriteRenderer CurtainIconRenderer { get { return _curtainIconRenderer; } }
        #endregion Getters

        #region Main
        /// <summary>
        /// Removes the generator, progression and localization handlers, so those sources stop
        /// calling into the destroyed panel.
        /// </summary>
        void OnDestroy() {

            if(_generator != null) {
                _generator.OnLevelChange -= Generator_OnLevelChange;
                _generator.OnCurrencyStore -= Generator_OnCurrencyStore;
                _generator.OnCurrencyCollect -= Generator_OnCurrencyCollect;
                _generator.OnPowerMultiplierChange -= Generator_OnMultiplierChange;
                _generator.OnRateMultiplierChange -= Generator_OnMultiplierChange;
                _generator.OnNextUpgradeLevelsChange -= Generator_OnNextUpgradeLevelsChange;
                _generator.OnNextCollectTimeChange -= Generator_OnNextCollectTimeChange;
                _generator.OnLevelPowerMultiplierChange -= Generator_OnLevelMultiplierChange;
                _generator.OnLevelRateMultiplierChange -= Generator_OnLevelMultiplierChange;
            }
            // Uses _context without a null test, so it relies on Init having run.
            if(_context.GeneratorsModule != null) {
                _context.GeneratorsModule.Progression.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalLevelMultipliersChange;
                _context.GeneratorsModule.Progression.OnGlobalLevelRateMultipliersChange -= GeneratorsProgression_OnGlobalLevelMultipliersChange;
            }
            LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        /// <summary>
        /// Full refresh of the panel for the current level. For owned generators it fills the owned
        /// canvas, finds the next milestone, updates the level slider and ends with
        /// SetUpgradeValues; level 0 shows the purchase canvas instead.
        /// </summary>
        void SetLevelValues() {

            if(_generator.Level > 0) {

                _purchaseCanvas.gameObject.SetActive(false);
                _ownedCanvas.gameObject.SetActive(true);
                _levelText.text = _generator.Level.ToString();
                // Rate above MaxRate means discrete production cycles: power per cycle, a
                // countdown and a fill bar. Otherwise production is shown as a constant stream,
                // see the else branch.
                if(_generator.Rate > _context.GeneratorsModule.Controller.MaxRate) {
                    _powerText.text = string.Format("<sprite name=\"SoftCurrency\">{0}", _generator.Power.FormatWithSuffix());
                    _nextCollectText.text = _generator.NextGenerationTimeLeft.FormatAsTime(true);
                    _nextCollectSlider.maxValue = _generator.Rate;
                    // The slider shows elapsed time in the cycle. Rate 10 and 3 seconds left give
                    // 7 of 10; a negative time left is clamped to 0, so the bar is full at 10.
                    _nextCollectSlider.value = _generator.Rate - Mathf.Max(0, _generator.NextGenerationTimeLeft);
                    _nextCollectSliderFillArea.gameObject.SetActive(true);
                    _nextCollectConstantFillArea.gameObject.SetActive(false);

                    // At or above AutoCollectLevel, stored currency is collected during every
                    // refresh instead of waiting for a tap.
                    if(_generator.Level >= _context.GeneratorsModule.Controller.AutoCollectLevel && _generator.CurrencyStored > 0) {
                        Collect();

                    } else {
                        SetCollect();
                    }

                } else {
                    // Power per cycle divided by ConstantRate is shown per second, e.g. Power 500
                    // with ConstantRate 2 shows 250/s.
                    _powerText.text = string.Format("<sprite name=\"SoftCurrency\">{0}/s.", (_generator.Power / _context.GeneratorsModule.Controller.ConstantRate).FormatWithSuffix());
                    _nextCollectText.gameObject.SetActive(false);
                    _nextCollectSlider.maxValue = 1f;
                    _nextCollectSlider.value = 1f;
                    _nextCollectSliderFillArea.gameObject.SetActive(false);
                    _nextCollectConstantFillArea.gameObject.SetActive(true);
                }

                // previousKey ends as the highest milestone level at or below the current level
                // across both dictionaries, which marks the start of the current slider segment.
                int previousKey = 0;
                // A default KeyValuePair has Key 0, which the code below treats as "no milestone
                // left".
                var nextRateMilestone = new KeyValuePair<int, float>();
                // The cast throws InvalidCastException if the rate equation is another Equation
                // type. The break takes the first key above the level, so it relies on the
                // dictionary enumerating keys in ascending order.
                foreach(var item in ((IntFloatDictionaryEquation)_context.GeneratorsModule.Progression.RateMultiplierEquation).IntFloatDictionary) {
                    if(item.Key > _generator.Level) {
                        nextRateMilestone = item;
                        break;

                    } else {
                        previousKey = item.Key;
                    }
                }

                var nextPowerMilestone = new KeyValuePair<int, float>();
                foreach(var item in ((IntFloatDictionaryEquation)_context.GeneratorsModule.Progression.PowerMultiplierEquation).IntFloatDictionary) {
                    if(item.Key > _generator.Level) {
                        nextPowerMilestone = item;
                        break;

                    } else if(item.Key > previousKey) {
                        previousKey = item.Key;
                    }
                }

                // With no milestones left in either table, the info text is hidden and the level
                // slider keeps its last state.
                if(nextRateMilestone.Key == 0 && nextPowerMilestone.Key == 0) {

                    if(_levelInfoText != null)
                        _levelInfoText.gameObject.SetActive(false);

                } else {

                    // The rate milestone wins only when it exists and comes strictly before the
                    // power milestone. If nextPowerMilestone is 0 (no power milestone left) this test is
                    // false, so a remaining rate milestone alone falls to the next branch and,
                    // since nextPowerMilestone.Key is 0, nothing is shown for it.
                    if(nextRateMilestone.Key != 0 && nextRateMilestone.Key < nextPowerMilestone.Key) {

                        if(_levelInfoText != null)
                            _levelInfoText.text = string.Format("<sprite name=\"Upgrade\">{0}: <sprite name=\"Time\">x{1}", nextRateMilestone.Key, 1 / nextRateMilestone.Value);
                        // Example: previousKey 25, next milestone 50, level 30 gives cacheLevel 5
                        // and cacheMaxLevel 24. At level 49, cacheLevel reaches 24, so the
                        // completed area is shown one level before the milestone.
                        var cacheLevel = (int)_generator.Level - previousKey;
                        var cacheMaxLevel = nextRateMilestone.Key - previousKey - 1;

                        if(cacheLevel < cacheMaxLevel) {
                            _levelSlider.value = BigNumbersHelper.GetProgress(cacheLevel, cacheMaxLevel);
                            _levelSliderFillArea.gameObject.SetActive(true);
                            _levelSliderCompletedArea.gameObject.SetActive(false);

                        } else {
                            // maxValue is forced to 1 so the value of 1 shows a full bar.
                            _levelSlider.maxValue = 1f;
                            _levelSlider.value = 1f;
                            _levelSliderFillArea.gameObject.SetActive(false);
                            _levelSliderCompletedArea.gameObject.SetActive(true);
                        }

                    } else if(nextPowerMilestone.Key != 0) {

                        if(_levelInfoText != null)
                            _levelInfoText.text = string.Format("<sprite name=\"Upgrade\">{0}: <sprite name=\"SoftCurrency\">x{1}", nextPowerMilestone.Key, nextPowerMilestone.Value.FormatWithSuffix());
                        var cacheLevel = (int)_generator.Level - previousKey;
                        var cacheMaxLevel = nextPowerMilestone.Key - previousKey - 1;

                        if(cacheLevel < cacheMaxLevel) {
                            _levelSlider.value = BigNumbersHelper.GetProgress(cacheLevel, cacheMaxLevel);
                            _levelSliderFillArea.gameObject.SetActive(true);
                            _levelSliderCompletedArea.gameObject.SetActive(false);

                        } else {
                            _levelSlider.maxValue = 1f;
                            _levelSlider.value = 1f;
                            _levelSliderFillArea.gameObject.SetActive(false);
                            _levelSliderCompletedArea.gameObject.SetActive(true);
                        }
                    }

                    if(_levelInfoText != null) {
                        _levelInfoText.gameObject.SetActive(true);
                    }
                }

                // Owned panels also refresh the upgrade buttons, which sets _currentButton and the
                // interactable state.
                SetUpgradeValues();


            } else {
                _ownedCanvas.gameObject.SetActive(false);
                _purchaseCanvas.gameObject.SetActive(true);
                // Level 0 shows the purchase price, which is the generator's UpgradeCost.
                _purchaseCostText.text = string.Format("<sprite name=\"SoftCurrency\" tint=\"1\">{0}", _generator.UpgradeCost.FormatWithSuffix());
                SetButtonInteractable();
            }
        }

        /// <summary>
        /// Both next-level multipliers exactly 1 means the next upgrade crosses no milestone, so
        /// the plain button is used; any other value selects the boost button. In both cases a
        /// possible expansion takes precedence, and all upgrade buttons are hidden behind the
        /// expand button.
        /// </summary>
        void SetUpgradeValues() {

            if(_generator.NextLevelPowerMultiplier == 1f && _generator.NextLevelRateMultiplier == 1f) {

                if(_expandGenerator.CanExpand) {
                    _upgradeButton.gameObject.SetActive(false);
                    _boostUpgradeButton.gameObject.SetActive(false);
                    _expandButton.gameObject.SetActive(true);

                } else {
                    _boostUpgradeButton.gameObject.SetActive(false);
                    _upgradeButton.gameObject.SetActive(true);
                    _expandButton.gameObject.SetActive(false);
                }
                // The localized format string takes the number of levels the next upgrade buys as
                // its placeholder.
                _upgradeInfoText.text = string.Format(ScriptLocalization.Get("Generators.Upgrade"), _generator.NextUpgradeLevels.FormatWithSuffix());
                _upgradeCostText.text = string.Format("<sprite name=\"SoftCurrency\" tint=\"1\">{0}", _generator.UpgradeCost.FormatWithSuffix());
                // Recorded even while the expand button is shown, so Building_OnCanExpandChange
                // can restore the right button later.
                _currentButton = _upgradeButton;

            } else {

                if(_expandGenerator.CanExpand) {
                    _upgradeButton.gameObject.SetActive(false);
                    _boostUpgradeButton.gameObject.SetActive(false);
                    _expandButton.gameObject.SetActive(true);

                } else {
                    _upgradeButton.gameObject.SetActive(false);
                    _boostUpgradeButton.gameObject.SetActive(true);
                    _expandButton.gameObject.SetActive(false);
                }
                _boostUpgradeInfoText.text = string.Format(ScriptLocalization.Get("Generators.Upgrade"), _generator.NextUpgradeLevels.FormatWithSuffix());
                _boostUpgradeCostText.text = string.Format("<sprite name=\"SoftCurrency\" tint=\"1\">{0}", _generator.UpgradeCost.FormatWithSuffix());
                _currentButton = _boostUpgradeButton;
            }
            SetButtonInteractable();
        }

        /// <summary>
        /// Uses the same multiplier test as SetUpgradeValues, so the affordability flag goes to the
        /// button that logic would show. Runs on every purchase currency change.
        /// </summary>
        void SetButtonInteractable() {

            if(_generator.Level > 0) {

                if(_generator.NextLevelPowerMultiplier == 1f && _generator.NextLevelRateMultiplier == 1) {
                    _upgradeButton.Enabled = _context.PurchaseCurrencyView.CanSpend(_generator.UpgradeCost);

                } else {
                    _boostUpgradeButton.Enabled = _context.PurchaseCurrencyView.CanSpend(_generator.UpgradeCost);
                }

            } else {
                _purchaseButton.Enabled = _context.PurchaseCurrencyView.CanSpend(_generator.UpgradeCost);
            }
        }

        /// <summary>
        /// Below AutoCollectLevel with currency waiting, this replaces the countdown with the
        /// localized collect prompt. Otherwise it leaves the text alone, and the next countdown
        /// update overwrites it.
        /// </summary>
        void SetCollect() {

            if(_generator.Level < _context.GeneratorsModule.Controller.AutoCollectLevel && _generator.CurrencyStored > 0) {

                _nextCollectText.text = ScriptLocalization.Get("Generators.Collect");
            }
        }

        void LevelMultiplierEffect() {

            if(!_levelMultiplierEffectActive) {
                _levelMultiplierEffectActive = true;
                _levelMultiplierFlashRenderer.gameObject.SetActive(true);
                // The flash fades toward alpha 0.7 over 0.15 s and yoyos back over 2 loops, about
                // 0.3 s in all, then the flash object is hidden.
                _levelMultiplierFlashRenderer.DOFade(.7f, .15f).SetEase(Ease.InOutFlash).SetLoops(2, LoopType.Yoyo).OnComplete(() => {
                    _levelMultiplierFlashRenderer.gameObject.SetActive(false);
                });

                _levelMultiplierParticlesSystem.gameObject.SetActive(true);
                _levelMultiplierParticlesSystem.Play();
                // Passing gameObject ties the delayed call to this panel's GameObject. The flag is
                // cleared only here, so the effect can retrigger after 2 seconds.
                Timing.CallDelayed(2f, () => {
                    _levelMultiplierParticlesSystem.gameObject.SetActive(false);
                    _levelMultiplierEffectActive = false;
                }, gameObject);
            }
        }
        #endregion Main

        #region Callbacks
        void Generator_OnLevelChange(uint change) {

            // Level 1 right after a level change means the generator was just purchased, so the
            // expand building is wired up here as Init does for generators already owned at load.
            if(_generator.Level == 1) {

                _expandGenerator.OnCanExpandChange += Building_OnCanExpandChange;

                Singleton<ParallaxManager>.Instance.AddChildren(_expandGenerator.Transform, Camera.main.transform.position.y);

                // Same order formula as Init, e.g. Index 3 gives -9, so the building draws in this
                // panel's slot; the true argument includes inactive children.
                var cacheOrder = -12 + _generator.Index;

                var renderers = _expandGenerator.GetComponentsInChildren<SpriteRenderer>(true);
                var particles = _expandGenerator.GetComponentsInChildren<ParticleSystemRenderer>(true);

                for(int i = 0; i < renderers.Length; i++) {
                    renderers[i].sortingOrder = cacheOrder;
                }
                for(int i = 0; i < particles.Length; i++) {
                    particles[i].sortingOrder = cacheOrder;
                }
            }
            SetLevelValues();
        }

        /// <summary>
        /// Shared by power and rate multiplier events; both need the full refresh because power
        /// text and milestone display depend on them.
        /// </summary>
        void Generator_OnMultiplierChange() {

            SetLevelValues();
        }

        void Generator_OnNextUpgradeLevelsChange() {

            SetUpgradeValues();
        }

        /// <summary>
        /// A light update for each countdown tick that touches only the timer slider and text, and
        /// only in cycle mode, where they are visible.
        /// </summary>
        void Generator_OnNextCollectTimeChange() {

            if(_generator.Rate > _context.GeneratorsModule.Controller.MaxRate) {
                _nextCollectSlider.value = _generator.Rate - Mathf.Max(0, _generator.NextGenerationTimeLeft);
                _nextCollectText.text = _generator.NextGenerationTimeLeft.FormatAsTime(true);
            }
        }

        void Generator_OnCurrencyStore() {

            SetCollect();

            // The tap-to-collect panel is only shown below AutoCollectLevel, so auto-collecting
            // generators never show it.
            if(_generator.Level < _context.GeneratorsModule.Controller.AutoCollectLevel) {
                _collectPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Spawns floating text at a fixed offset of (-225, 60, 0) under the owned canvas and
        /// credits the amount to the purchase currency view.
        /// </summary>
        void Generator_OnCurrencyCollect(double currencyCollected) {

            SetCollect();

            if(currencyCollected != _currencyCache) {
                _currencyCache = currencyCollected;
                _softCurrencyFormatted = string.Format("<sprite name=\"SoftCurrency\"> {0}", _currencyCache.FormatWithSuffix());
            }
            Singleton<ObjectPoolsManager>.Instance.CurrencyTextEffectPool.Activate(
                _softCurrencyFormatted, _ownedCanvas.transform, new Vector3(-225, 60, 0)
            );
            _context.PurchaseCurrencyView.Add(currencyCollected);

            // The particle burst plays only when the collect panel was showing, which in this
            // class happens only below AutoCollectLevel.
            if(_collectPanel.gameObject.activeSelf) {
                _collectPanel.gameObject.SetActive(false);
                _collectParticles.GetComponent<ParticleSystem>().Play();
            }
        }

        void PurchaseCurrencyView_OnCurrencyChange() {

            SetButtonInteractable();
        }

        /// <summary>
        /// Mirrors the expand precedence in SetUpgradeValues. When expansion ends it re-shows
        /// _currentButton instead of choosing again.
        /// </summary>
        void Building_OnCanExpandChange(bool canExpand) {

            if(canExpand) {
                _upgradeButton.gameObject.SetActive(false);
                _boostUpgradeButton.gameObject.SetActive(false);
                _expandButton.gameObject.SetActive(true);

            } else {
                _expandButton.gameObject.SetActive(false);
                _currentButton.gameObject.SetActive(true);
            }
        }

        void Generator_OnLevelMultiplierChange() {

            LevelMultiplierEffect();
        }
        /// <summary>
        /// Any global milestone change plays the same effect on every panel that subscribed; the
        /// multiplier value is not used.
        /// </summary>
        void GeneratorsProgression_OnGlobalLevelMultipliersChange(float multiplier) {

            LevelMultiplierEffect();
        }

        /// <summary>
        /// Re-applies texts that depend on the language. Owned panels refresh both upgrade labels
        /// because either button may be shown later.
        /// </summary>
        void LocalizationManager_OnLocalizeEvent() {

            if(_generator.Level == 0) {
                _purchaseNameText.text = _generator.Model.Name;

            } else {
                SetCollect();
                _boostUpgradeInfoText.text = string.Format(ScriptLocalization.Get("Generators.Upgrade"), _generator.NextUpgradeLevels.FormatWithSuffix());
                _upgradeInfoText.text = string.Format(ScriptLocalization.Get("Generators.Upgrade"), _generator.NextUpgradeLevels.FormatWithSuffix());
            }
        }
        #endregion Callbacks
        #region Functionality
        /// <summary>
        /// Order matters: the fields are set first because every helper reads them, the first
        /// refresh happens next, and event subscriptions come last so handlers only ever see an
        /// initialized panel.
        /// </summary>
        public void Init(GeneratorsView context, Generator generator) {
            _context = context;
            _generator = generator;

            var camera = Camera.main;
            // Each canvas is fitted to the main camera; the fitting component is then removed, per
            // its name.
            _ownedCanvas.transform.GetComponent<FitWorldCanvasToScreen>().FitAndDestroy(camera);
            _purchaseCanvas.transform.GetComponent<FitWorldCanvasToScreen>().FitAndDestroy(camera);

            // The layout prefab path is the current prestige location key followed by the
            // generator index, so each location has one layout per slot.
            var layoutPrefab = Resources.Load<Transform>(_context.PrestigeLocationsModule.Manager.CurrentLocation.Key + _generator.Index);
            _layout = Instantiate(layoutPrefab, this.Transform, false);
            layoutPrefab = null;
            Singleton<ParallaxManager>.Instance.AddChildren(_layout, camera.transform.position.y);

            // Sorting order per slot is -12 plus Index, e.g. Index 0 gives -12. The mask's back
            // order sits one below its front order so the mask range covers this panel's order.
            var cacheOrder = -12 + generator.Index;
            var mask = GetComponent<SpriteMask>();
            mask.frontSortingOrder = cacheOrder;
            mask.backSortingOrder = cacheOrder - 1;

            _purchaseNameText.text = _generator.Model.Name;
            _purchaseIconImage.sprite = _generator.Model.Icon;
            _iconImage.sprite = _generator.Model.Icon;
            // The expand controller is looked up by the same Index and parented without keeping
            // its world position.
            _expandGenerator = _context.ExpandGeneratorsModule.Controllers[_generator.Index];
            _expandGenerator.Transform.SetParent(this.Transform, false);

            // A generator already owned at load skips the opening curtain: the curtain parent is
            // moved and hidden, and the curtain icon is shown.
            if(_generator.Level > 0) {

                var curtainParent = _curtainRenderer.transform.parent;
                curtainParent.localPosition = new Vector3(0f, .5f, 1f);
                curtainParent.gameObject.SetActive(false);
                _curtainIconRenderer.gameObject.SetActive(true);

                _expandGenerator.OnCanExpandChange += Building_OnCanExpandChange;

                Singleton<ParallaxManager>.Instance.AddChildren(_expandGenerator.Transform, camera.transform.position.y);

                SetCollect();

                if(_generator.Level < _context.GeneratorsModule.Controller.AutoCollectLevel && _generator.CurrencyStored > 0) {
                    _collectPanel.gameObject.SetActive(true);
                }

                SetLevelValues();

                // Applies the expand precedence again after SetLevelValues.
                if(_expandGenerator.CanExpand) {
                    _upgradeButton.gameObject.SetActive(false);
                    _boostUpgradeButton.gameObject.SetActive(false);
                    _expandButton.gameObject.SetActive(true);

                } else {
                    _expandButton.gameObject.SetActive(false);
                }

            } else {

                SetLevelValues();
            }

            _collectParticles.sortingOrder = cacheOrder;
            _curtainRenderer.sortingOrder = cacheOrder;
            _curtainIconRenderer.sortingOrder = cacheOrder;

            // The true argument includes inactive children, so elements shown later, such as the
            // collect particles, already have this slot's order.
            var renderers = GetComponentsInChildren<SpriteRenderer>(true);
            var particles = GetComponentsInChildren<ParticleSystemRenderer>(true);

            for(int i = 0; i < renderers.Length; i++) {
                renderers[i].sortingOrder = cacheOrder;
            }
            for(int i = 0; i < particles.Length; i++) {
                particles[i].sortingOrder = cacheOrder;
            }

            _generator.OnLevelChange += Generator_OnLevelChange;
            _generator.OnCurrencyStore += Generator_OnCurrencyStore;
            _generator.OnCurrencyCollect += Generator_OnCurrencyCollect;
            _generator.OnPowerMultiplierChange += Generator_OnMultiplierChange;
            _generator.OnRateMultiplierChange += Generator_OnMultiplierChange;
            _generator.OnNextUpgradeLevelsChange += Generator_OnNextUpgradeLevelsChange;
            _generator.OnNextCollectTimeChange += Generator_OnNextCollectTimeChange;
            _generator.OnLevelPowerMultiplierChange += Generator_OnLevelMultiplierChange;
            _generator.OnLevelRateMultiplierChange += Generator_OnLevelMultiplierChange;
            _context.GeneratorsModule.Progression.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalLevelMultipliersChange;
            _context.GeneratorsModule.Progression.OnGlobalLevelRateMultipliersChange += GeneratorsProgression_OnGlobalLevelMultipliersChange;
            _context.PurchaseCurrencyView.OnCurrencyChange += PurchaseCurrencyView_OnCurrencyChange;
            LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
        }

        /// <summary>
        /// Ignored while the pointer is dragging, so a scroll gesture does not collect.
        /// Auto-collect from SetLevelValues goes through the same check.
        /// </summary>
        public void Collect() {

            if(_generator.CurrencyStored > 0 && !Singleton<PointerInputController>.Instance.IsDragging) {
                _generator.Collect();
                Singleton<GameAudioController>.Instance.PlayCollectSound();
            }
        }

        public void Upgrade() {

            // Cost and level count are read before the upgrade so the spend and the effect count
            // use the values the player saw.
            double cost = _generator.UpgradeCost;
            uint levels = _generator.NextUpgradeLevels;

            // Captured before the upgrade because the level-change handler can refresh
            // _currentButton through SetUpgradeValues.
            var isBoost = _currentButton == _boostUpgradeButton;

            if(_context.PurchaseCurrencyView.CanSpend(cost)) {
                _generator.Upgrade();
                _context.PurchaseCurrencyView.Substract(cost);

                // Level 1 after upgrading means this was the initial purchase, which plays the
                // curtain opening instead of the upgrade sounds and effects.
                if(_generator.Level == 1) {
                    _expandGenerator.Open(_curtainRenderer, _curtainIconRenderer);

                } else {

                    if(isBoost) {
                        Singleton<GameAudioController>.Instance.PlayLevelMultiplierSound();
                    }
                    else {
                        Singleton<GameAudioController>.Instance.PlaySoftCurrencySpendSound();
                    }

                    // At most 10 fly-in effects: buying 25 levels spawns 10, buying 3 spawns 3.
                    var levelsInt = (int)System.Math.Min(levels, 10);
                    for(int i = 0; i < levelsInt; i++) {
                        Singleton<ObjectPoolsManager>.Instance.UpgradeGeneratorEffectPool.Activate(
                            _currentButton.RectTransform, _generator.Model.Icon);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the warning sound and changes no state.
        /// </summary>
        public void UpgradeWarning() {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
        }

        /// <summary>
        /// Plays the expansion sound, then passes the curtain renderer to the expand controller,
        /// which carries out the expansion.
        /// </summary>
        public void Expand() {
            Singleton<GameAudioController>.Instance.PlayExpansionSound();
            _expandGenerator.Expand(_curtainRenderer);
        }
        #endregion
    }
}
