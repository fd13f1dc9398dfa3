/*
 * Shows the soft currency as a suffix-formatted whole amount followed by Oro, refreshing on every
 * change event. Initialize writes the current value and then subscribes, so it must run after the
 * economy module exists; OnDestroy removes that subscription.
 */
using TMPro;
using UnityEngine;

namespace com.RalleVel.GameFramework.Demo
{
    public class MoneyView : Singleton<MoneyView>
    {
        [SerializeField] private TMP_Text _moneyText;

        private void OnDestroy()
        {
            // The null check guards teardown order, because the economy module may already be
            // destroyed.
            if (FindObjectOfType<Economy.EconomyModule>() != null)
            {
                FindObjectOfType<Economy.EconomyModule>().SoftCurrency.OnChange -= EconomyController_OnMoneyChange;
            }
        }

        public void Initialize()
        {
            SetMoneyText();

            FindObjectOfType<Economy.EconomyModule>().SoftCurrency.OnChange += EconomyController_OnMoneyChange;
        }

        /// <summary>
        /// The change amount is ignored; the text is rebuilt from the current total.
        /// </summary>
        private void EconomyController_OnMoneyChange(double change)
        {
            SetMoneyText();
        }

        private void SetMoneyText()
        {
            _moneyText.text = string.Format("{0} Oro", BigNumbersHelper.FormatWithSuffix(FindObjectOfType<Economy.EconomyModule>().SoftCurrency.Value, showDecimals:false));
        }
    }
}
