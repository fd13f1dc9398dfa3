/*
 * Edits the meta-progression multipliers of one generator through three text inputs.
 * Initialize(index) must run first: it shows the generator's name from GeneratorsManager and fills
 * the inputs from the MetaProgression multipliers at the same index, so both lists have to line up
 * by index. Each Change method parses its text as a float in the current culture and writes it to
 * the stored multipliers. Text that fails to parse, such as "abc" or an empty field, leaves the
 * previous value untouched.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.IdleGenerators;
using TMPro;
using UnityEngine;

namespace com.RalleVel.GameFramework.Demo
{
    public class GeneratorMetaPanel : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _nameText;
        [SerializeField]
        private TMP_InputField _upgradeCostMultiplierInputField;
        [SerializeField]
        private TMP_InputField _powerMultiplierInputField;
        [SerializeField]
        private TMP_InputField _rateMultiplierInputField;

        /// <summary>
        /// Entry from MetaProgression.GeneratorsMultipliers chosen in Initialize; the three Change
        /// methods write to it.
        /// </summary>
        private MetaProgression.GeneratorMultipliers _generatorMultipliers;

        public void Initialize(int index)
        {
            GeneratorModel generator = Singleton<GeneratorsManager>.Instance.Generators[index];
            _nameText.text = generator.Name;

            _generatorMultipliers = Singleton<MetaProgression>.Instance.GeneratorsMultipliers[index];

            _upgradeCostMultiplierInputField.text = _generatorMultipliers.UpgradeCostMultiplier.ToString();
            _powerMultiplierInputField.text = _generatorMultipliers.PowerMultiplier.ToString();
            _rateMultiplierInputField.text = _generatorMultipliers.RateMultiplier.ToString();
        }

        public void ChangeUpgradeCostMultiplier(string value)
        {
            float parsed;
            if (float.TryParse(value, out parsed))
            {
                _generatorMultipliers.UpgradeCostMultiplier = parsed;
            }
        }

        public void ChangePowerMultiplier(string value)
        {
            float parsed;
            if (float.TryParse(value, out parsed))
            {
                _generatorMultipliers.PowerMultiplier = parsed;
            }
        }

        public void ChangeRateMultiplier(string value)
        {
            float parsed;
            if (float.TryParse(value, out parsed))
            {
                _generatorMultipliers.RateMultiplier = parsed;
            }
        }
    }
}
