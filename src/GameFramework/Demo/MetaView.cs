/*
 * Meta tuning panel, shown and hidden by MenuView through IView. It fills two input fields from
 * MetaProgression and creates one GeneratorMetaPanel per generator multiplier entry. Its input
 * handlers parse the typed text and write it to the tap multipliers, whose setters notify
 * listeners.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Demo;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.IdleGenerators.Improves;

namespace com.RalleVel.GameFramework.Demo
{
    public class MetaView : Singleton<MetaView>, IView
    {
        [SerializeField] private RectTransform _metaPanel;

        [SerializeField] private TMP_InputField _tapUpgradeCostMultiplierInputField;

        [SerializeField] private TMP_InputField _tapPowerMultiplierInputField;

        [SerializeField] private RectTransform _generatorMetaPanelsContent;

        [SerializeField] private GeneratorMetaPanel _generatorMetaPanelPrefab;

        public void Show()
        {
            _metaPanel.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _metaPanel.gameObject.SetActive(false);
        }

        public void Initialize()
        {
            _tapUpgradeCostMultiplierInputField.text = MetaProgression.Instance.TapUpgradeCostMultiplier.ToString();
            _tapPowerMultiplierInputField.text = MetaProgression.Instance.TapPowerMultiplier.ToString();

            // Height is 230 per row for the generator count plus one, plus 30; for example, 4
            // generators give 5*230+30 = 1180. The loop below counts multiplier entries instead of
            // generators.
            _generatorMetaPanelsContent.sizeDelta = new Vector2(_generatorMetaPanelsContent.sizeDelta.x, (GeneratorsManager.Instance.Generators.Length + 1) * 230 + 30);
            for(int i = 0; i < MetaProgression.Instance.GeneratorsMultipliers.Length; ++i)
            {
                var generatorMultiplierPanel = Instantiate(_generatorMetaPanelPrefab, _generatorMetaPanelsContent);
                generatorMultiplierPanel.Initialize(i);
            }
        }

        public void ChangeUpgradeCostMultiplier(string value)
        {
            // Unparsable text is ignored and the multiplier keeps its old value; float.TryParse
            // uses the current culture's decimal separator.
            if(float.TryParse(value, out float result))
            {
                MetaProgression.Instance.TapUpgradeCostMultiplier = result;
            }
        }

        public void ChangePowerMultiplier(string value)
        {
            if(float.TryParse(value, out float result))
            {
                MetaProgression.Instance.TapPowerMultiplier = result;
            }
        }
    }
}
