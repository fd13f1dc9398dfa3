/*
 * Cycles the generators' level-upgrade step through a serialized list on each NextLevelsUpgrade
 * call, wrapping to the start. A non-zero entry sets a fixed step shown as "x<n>". A zero entry
 * switches to a maximum mode, which is recomputed from the purchase currency on every currency
 * change until the next cycle.
 */
namespace com.RalleVel.DeathTycoon
{ 
	using com.RalleVel.GameFramework.Generators;
	using I2.Loc;
	using UnityEngine;
	using Sirenix.OdinInspector;
	using TMPro;

	public class LevelsUpgrade : BetterBehaviour
	{
		#region Serialized Properties
		[SerializeField, BoxGroup("View Dependencies")]
		private GeneratorsView _generatorsView = default;
		[SerializeField, BoxGroup("UI")]
		private TMP_Text _levelsUpgradeText = default;
		[SerializeField, BoxGroup("UI")]
		private uint[] _levelsUpgrade = default;
		#endregion
		#region Non Serialized Fields
		private int _levelsUpgradeIndex = default;
		#endregion
		#region Unity Events Functions
		private void PurchaseCurrencyView_OnCurrencyChange() => _generatorsView.GeneratorsModule.Controller.SetNextUpgradeLevelsAsMaxLevel(_generatorsView.PurchaseCurrencyView.CurrencyValue);

		public void NextLevelsUpgrade()
		{
			// The handler is removed first so it stays attached only while the zero entry is
			// selected.
			_generatorsView.PurchaseCurrencyView.OnCurrencyChange -= PurchaseCurrencyView_OnCurrencyChange;
			// The index starts at 0, so the first call selects the second entry. For example, {1,
			// 10, 0} goes to x10, then max, then wraps to x1.
			_levelsUpgradeIndex++;
			if (_levelsUpgradeIndex >= _levelsUpgrade.Length)
				_levelsUpgradeIndex = 0;
			if (_levelsUpgrade[_levelsUpgradeIndex] == 0)
			{
				_generatorsView.GeneratorsModule.Controller.SetNextUpgradeLevelsAsMaxLevel(_generatorsView.PurchaseCurrencyView.CurrencyValue);
				_generatorsView.PurchaseCurrencyView.OnCurrencyChange += PurchaseCurrencyView_OnCurrencyChange;
				_levelsUpgradeText.text = ScriptLocalization.Get("Generators.LevelsUpgrade.Max");
			}
			else
			{
				_generatorsView.GeneratorsModule.Controller.SetNextUpgradeLevels(_levelsUpgrade[_levelsUpgradeIndex]);
				_levelsUpgradeText.text = string.Format("x{0}", _levelsUpgrade[_levelsUpgradeIndex]);
			}
		}
		#endregion
	}
}
