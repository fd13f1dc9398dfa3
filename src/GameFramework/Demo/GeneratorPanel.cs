using com.RalleVel.GameFramework.Demo;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.IdleGenerators;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using slider = UnityEngine.UI.Slider;

namespace com.RalleVel.GameFramework.Demo
{
    public class GeneratorPanel : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;

        [SerializeField] private TMP_Text _levelText;

        [SerializeField] private TMP_Text _powerText;

        [SerializeField] private TMP_Text _upgradeCostText;

        [SerializeField] private TMP_Text _nextLevelPowerText;

        [SerializeField] private slider _nextActionSlider;

        [SerializeField] private Button _purchaseButton;

        [SerializeField] private Button _collectButton;

        [SerializeField] private TMP_Text _storedMoneyText;

        [SerializeField] private Image _buttonImage;

        [SerializeField] private Color _normalButtonColor;

        [SerializeField] private Color _boostButtonColor;

        [SerializeField] private Image _sliderFillImage;

        [SerializeField] private Color _normalSliderColor;

        [SerializeField] private Color _constantSliderColor;

        private int _index;

        private Generator _generator;


        private void OnEnable()
        {
            if(_generator != null)
            {
                SetLevelValues();
                _generator.OnLevelChange += Generator_OnLevelChange;
                _generator.OnPowerMultiplierChange += Generator_OnValueChange;
                _generator.OnRateMultiplierChange += Generator_OnValueChange;
                _generator.OnNextUpgradeLevelsChange += Generator_OnNextUpgradeLevelsChange;
                _generator.OnNextCollectTimeChange += Generator_OnNextCollectTimeChange;
                if(_generator.Level < GeneratorsController.Instance.AutoCollectLevel)
                {
                    _generator.OnSoftCurrencyCollect += Generator_OnSoftCurrencyCollect;
                    _generator.OnSoftCurrencyStore += Generator_OnSoftCurrencyStore;
                }
                _collectButton.gameObject.SetActive(_generator.SoftCurrencyStored > 0);
                GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalMultipliersChange;
                MetaProgression.Instance.GeneratorsMultipliers[_index].OnSomeValueChange += GeneratorMultiplier_OnSomeValueChange;
                MetaProgression.Instance.OnSomeValueChange += MetaProgression_OnSomeValueChange;
                EconomyController.Instance.OnSoftCurrencyChange += EconomyController_OnSoftCurrencyChange;
            }
        }

        private void OnDisable()
        {
            if(_generator != null)
            {
                _generator.OnLevelChange -= Generator_OnLevelChange;
                _generator.OnPowerMultiplierChange -= Generator_OnValueChange;
                _generator.OnRateMultiplierChange -= Generator_OnValueChange;
                _generator.OnNextUpgradeLevelsChange -= Generator_OnNextUpgradeLevelsChange;
                _generator.OnNextCollectTimeChange -= Generator_OnNextCollectTimeChange;
                _generator.OnSoftCurrencyCollect -= Generator_OnSoftCurrencyCollect;
                _generator.OnSoftCurrencyStore -= Generator_OnSoftCurrencyStore;
            }

            if(GeneratorsProgression.HasInstance)
            {
                GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalMultipliersChange;
            }

            if(MetaProgression.HasInstance)
            {
                if(MetaProgression.Instance.GeneratorsMultipliers[_index] != null)
                {
                    MetaProgression.Instance.GeneratorsMultipliers[_index].OnSomeValueChange -= GeneratorMultiplier_OnSomeValueChange;
                }
                MetaProgression.Instance.OnSomeValueChange -= MetaProgression_OnSomeValueChange;
            }

            if(EconomyController.HasInstance)
            {
                EconomyController.Instance.OnSoftCurrencyChange -= EconomyController_OnSoftCurrencyChange;                
            }
        }

        private void OnDestroy()
        {
            if(_generator != null)
            {
                _generator.OnLevelChange -= Generator_OnLevelChange;
                _generator.OnPowerMultiplierChange -= Generator_OnValueChange;
                _generator.OnRateMultiplierChange -= Generator_OnValueChange;
                _generator.OnNextUpgradeLevelsChange -= Generator_OnNextUpgradeLevelsChange;
                _generator.OnNextCollectTimeChange -= Generator_OnNextCollectTimeChange;
                _generator.OnSoftCurrencyCollect -= Generator_OnSoftCurrencyCollect;
                _generator.OnSoftCurrencyStore -= Generator_OnSoftCurrencyStore;
            }

            if(GeneratorsProgression.HasInstance)
            {
                GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalMultipliersChange;
            }

            if(MetaProgression.HasInstance)
            {
                if(MetaProgression.Instance.GeneratorsMultipliers[_index] != null)
                {
                    MetaProgression.Instance.GeneratorsMultipliers[_index].OnSomeValueChange -= GeneratorMultiplier_OnSomeValueChange;
                }
                MetaProgression.Instance.OnSomeValueChange -= MetaProgression_OnSomeValueChange;
            }

            if(EconomyController.HasInstance)
            {
                EconomyController.Instance.OnSoftCurrencyChange -= EconomyController_OnSoftCurrencyChange;                
            }
        }

        public void Initialize(int index)
        {
            _index = index;
            _generator = GeneratorsController.Instance.Generators[index];
            _nameText.text = _generator.Model.Name;
            SetLevelValues();

            _generator.OnLevelChange += Generator_OnLevelChange;
            _generator.OnPowerMultiplierChange += Generator_OnValueChange;
            _generator.OnRateMultiplierChange += Generator_OnValueChange;
            _generator.OnNextUpgradeLevelsChange += Generator_OnNextUpgradeLevelsChange;
            _generator.OnNextCollectTimeChange += Generator_OnNextCollectTimeChange;
            if(_generator.Level < GeneratorsController.Instance.AutoCollectLevel)
            {
                _generator.OnSoftCurrencyCollect += Generator_OnSoftCurrencyCollect;
                _generator.OnSoftCurrencyStore += Generator_OnSoftCurrencyStore;
            }
            _collectButton.gameObject.SetActive(_generator.SoftCurrencyStored > 0);
            GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalMultipliersChange;
            MetaProgression.Instance.GeneratorsMultipliers[index].OnSomeValueChange += GeneratorMultiplier_OnSomeValueChange;
            MetaProgression.Instance.OnSomeValueChange += MetaProgression_OnSomeValueChange;
            EconomyController.Instance.OnSoftCurrencyChange += EconomyController_OnSoftCurrencyChange;
        }

        #if UNITY_EDITOR
        [Button("Upgrade", ButtonSizes.Medium)]
        #endif
        public void Upgrade()
        {
            _generator.Upgrade();
        }

        #if UNITY_EDITOR
        [Button("Collect", ButtonSizes.Medium)]
        #endif
        public void Collect()
        {
            _generator.Collect();
        }

        private void Generator_OnLevelChange(uint change)
        {
            SetLevelValues();
        }

        private void Generator_OnValueChange()
        {
            SetLevelValues();
        }

        private void GeneratorMultiplier_OnSomeValueChange()
        {
            SetLevelValues();
        }

        private void Generator_OnNextCollectTimeChange()
        {
            if(_generator.Rate > GeneratorsController.Instance.MaxRate)
            {
                _nextActionSlider.value = _generator.Rate - Mathf.Max(0, _generator.NextGenerationTimeLeft);
            }
        }

        private void MetaProgression_OnSomeValueChange()
        {
            SetLevelValues();
        }

        private void GeneratorsProgression_OnGlobalMultipliersChange(float multiplier)
        {
            SetLevelValues();
        }

        private void ImproveGeneratorsProgression_OnImprovementApplied(Improve improve)
        {
            SetLevelValues();
        }

        private void EconomyController_OnSoftCurrencyChange(double softCurrencyChange)
        {
            SetButtonInteractable();
        }

        private void Generator_OnNextUpgradeLevelsChange()
        {
            SetUpgradeValues();
        }

        private void Generator_OnSoftCurrencyStore()
        {
            if(_generator.Level < GeneratorsController.Instance.AutoCollectLevel)
            {
                _storedMoneyText.text = BigNumbersHelper.FormatWithSuffix(_generator.SoftCurrencyStored);
                _collectButton.gameObject.SetActive(_generator.SoftCurrencyStored > 0);
            }
            else
            {
                _collectButton.gameObject.SetActive(false);
                _generator.OnSoftCurrencyStore -= Generator_OnSoftCurrencyStore;
            }
        }

        private void Generator_OnSoftCurrencyCollect(double softCurrency)
        {
            if(_generator.Level < GeneratorsController.Instance.AutoCollectLevel)
            {
                _storedMoneyText.text = BigNumbersHelper.FormatWithSuffix(_generator.SoftCurrencyStored);
                _collectButton.gameObject.SetActive(_generator.SoftCurrencyStored > 0);
            }
            else
            {
                _collectButton.gameObject.SetActive(false);
                _generator.OnSoftCurrencyCollect -= Generator_OnSoftCurrencyCollect;
            }
        }
        
        private void SetLevelValues()
        {
            _levelText.text = $"Lv. {_generator.Level}";
            if(_generator.Level > 0)
            {
                _nextActionSlider.gameObject.SetActive(true);

                if(_generator.Rate > GeneratorsController.Instance.MaxRate)
                {
                    _powerText.text = $"{BigNumbersHelper.FormatWithSuffix(_generator.Power)} Oro";
                    _nextActionSlider.maxValue = _generator.Rate;
                    _nextActionSlider.value = _generator.Rate - Mathf.Max(0, _generator.NextGenerationTimeLeft);
                    _sliderFillImage.color = _normalSliderColor;
                }
                else
                {
                    _powerText.text = $"{BigNumbersHelper.FormatWithSuffix(_generator.Power / GeneratorsController.Instance.ConstantRate)} Oro /s.";
                    _nextActionSlider.maxValue = 1;
                    _nextActionSlider.value = 1;
                    _sliderFillImage.color = _constantSliderColor;
                }
            }
            else
            {
                _powerText.text = "0 Oro";
                _nextActionSlider.maxValue = 1;
                _nextActionSlider.value = 0;
            }

            SetUpgradeValues();
        }

        private void SetUpgradeValues()
        {
            _upgradeCostText.text = $"{BigNumbersHelper.FormatWithSuffix(_generator.UpgradeCost)} Oro";

            if(_generator.NextLevelRate > GeneratorsController.Instance.MaxRate)
            {
                _nextLevelPowerText.text = $"^ {BigNumbersHelper.FormatWithSuffix(_generator.NextLevelPower)} Oro";
            }
            else
            {
                _nextLevelPowerText.text = $"^ {BigNumbersHelper.FormatWithSuffix(_generator.NextLevelPower / GeneratorsController.Instance.ConstantRate)} Oro /s.";
            }

            _buttonImage.color = _generator.NextLevelPowerMultiplier != 1 || _generator.NextLevelRateMultiplier != 1 ? _boostButtonColor : _normalButtonColor;

            SetButtonInteractable();
        }

        private void SetButtonInteractable()
        {
            _purchaseButton.interactable = EconomyController.Instance.SoftCurrency >= _generator.UpgradeCost;
        }
    }
}
