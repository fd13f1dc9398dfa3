/*
 * Describes one purchasable temporary boost as an asset: a key, a power multiplier, a duration, a
 * cost and an icon. It also exposes a localized name that is looked up once and refreshed after a
 * language change.
 */
namespace com.RalleVel.DeathTycoon
{
	using I2.Loc;
	using UnityEngine;

	[CreateAssetMenu(menuName = "[Death Tycoon] Store/Temporary Boost")]
	public class TemporaryBoost : ScriptableObject
	{
		[SerializeField] private string _key;
		[SerializeField] private float _powerMultiplier;
		[SerializeField] private int _duration;
		[SerializeField] private float _purchaseCost;
		[SerializeField] private Sprite _icon;

		private string _name;

		public string Key => _key;
		/// <summary>
		/// For example, key "x2" gives the term "TimeBoost.x2.Name".
		/// </summary>
		public string Term => string.Format("TimeBoost.{0}.Name", _key);
		public string Name
		{
			get
			{
				// The name is fetched lazily and cached. Each fetch subscribes to the localize
				// event, which clears the cache and unsubscribes, so the next read fetches the new
				// translation.
				if (string.IsNullOrEmpty(_name) == true)
				{
					_name = ScriptLocalization.Get(Term);
					LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
				}

				return _name;
			}
		}
		public float PowerMultiplier => _powerMultiplier;
		public int Duration => _duration;
		public float PurchaseCost => _purchaseCost;
		public Sprite Icon => _icon;

		private void OnDestroy()
		{
			LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
		}

		private void LocalizationManager_OnLocalizeEvent()
		{
			_name = null;
			LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
		}
	}
}
