/*
 * Shows one purchasable improvement and keeps its purchase button enabled only while soft currency
 * covers the cost. Initialize binds the improvement and subscribes to its applied event and to
 * currency changes. Purchase asks the improve-generators controller to buy it by global index, and
 * when the improvement reports being applied the panel destroys its own game object.
 */
using UnityEngine;
using TMPro;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators.Improves;

namespace com.RalleVel.GameFramework.Demo
{
    public class ImprovePanel : MonoBehaviour
    {
        [SerializeField] private TMP_Text _targetNameText;
        [SerializeField] private DeathTycoon.Button _purchaseButton;
        [SerializeField] private TMP_Text _multiplierText;
        [SerializeField] private TMP_Text _purchaseCostText;

        private Improve _improvement;

        /// <summary>
        /// Instantiate runs OnEnable before Initialize, when _improvement is still null, so the
        /// first subscription is left to Initialize and this only resubscribes on later re-enables.
        /// </summary>
        void OnEnable()
        {
            if (_improvement != null)
            {
                SetButtonInteractable();
                FindObjectOfType<EconomyModule>().SoftCurrency.OnChange += EconomyController_OnMoneyChange;
            }
        }

        private void OnDisable()
        {
            if (FindObjectOfType<EconomyModule>() != null)
            {
                FindObjectOfType<EconomyModule>().SoftCurrency.OnChange -= EconomyController_OnMoneyChange;
            }
        }

        void OnDestroy()
        {
            if (_improvement != null)
            {
                _improvement.OnImprovementApplied -= ImproveInfo_OnImprovementApplied;
            }

            if (FindObjectOfType<EconomyModule>() != null)
            {
                FindObjectOfType<EconomyModule>().SoftCurrency.OnChange -= EconomyController_OnMoneyChange;
            }
        }

        public void Initialize(Improve improvement)
        {
            _improvement = improvement;

            // A null Target is shown as GLOBAL instead of a generator name.
            _targetNameText.text = _improvement.Target == null ? "GLOBAL" : _improvement.Target.Model.Name;
            _multiplierText.text = string.Format("x{0}", _improvement.PowerMultipier);
            _purchaseCostText.text = string.Format("{0} Oro", BigNumbersHelper.FormatWithSuffix(_improvement.PurchaseCost, showDecimals: false));
            SetButtonInteractable();

            _improvement.OnImprovementApplied += ImproveInfo_OnImprovementApplied;
            FindObjectOfType<EconomyModule>().SoftCurrency.OnChange += EconomyController_OnMoneyChange;
        }

        void ImproveInfo_OnImprovementApplied(int listIndex)
        {
            // Destroying the object triggers OnDisable and OnDestroy, which remove both
            // subscriptions.
            Destroy(gameObject);
        }

        private void EconomyController_OnMoneyChange(double moneyChange)
        {
            SetButtonInteractable();
        }

        private void SetButtonInteractable()
        {
            // Equal amounts count as affordable: with 100 currency and a cost of 100 the button is
            // enabled, with 99 it is not.
            _purchaseButton.Interactable = FindObjectOfType<EconomyModule>().SoftCurrency.Value >= _improvement.PurchaseCost;
        }

        public void Purchase()
        {
            FindObjectOfType<ImproveGeneratorsModule>().Controller.PurchaseImprovement(_improvement.GlobalIndex);
        }
    }
}
