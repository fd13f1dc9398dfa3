/*
 * Wires the temporary boost parts together: the controller, its persistence and the store list,
 * plus the generators module and purchase currency they depend on. `Setup` prepares persistence,
 * lets the controller restore a saved boost, then calls `Clear`. `InitComponents` starts the timer
 * for any restored boost.
 */
namespace com.RalleVel.DeathTycoon
{
	using com.RalleVel.GameFramework;
	using com.RalleVel.GameFramework.Economy;
	using com.RalleVel.GameFramework.Generators;
	using Sirenix.OdinInspector;
	using UnityEngine;

	public class TemporaryBoostModule : Module
	{
		[SerializeField, BoxGroup("Components")] private TemporaryBoostController _controller;
		[SerializeField, BoxGroup("Components")] private TemporaryBoostPersistenceManager _persistence;
		[SerializeField, BoxGroup("Components")] private TemporaryBoostStoreManager _storeManager;

		[SerializeField, BoxGroup("Dependencies")] private GeneratorsModule _generators;
		[SerializeField, BoxGroup("Dependencies")] private CurrencyController _purchaseCurrency;

		public TemporaryBoostController Controller => _controller;
		public TemporaryBoostStoreManager StoreManager => _storeManager;
		public TemporaryBoostPersistenceManager Persistence => _persistence;
		public GeneratorsModule Generators => _generators;
		public CurrencyController PurchaseCurrency => _purchaseCurrency;

		protected override void InitComponents()
		{
			_controller.Init();
		}

		public override void Setup(ModulesManager gameManager)
		{
			base.Setup(gameManager);

			// Persistence is set up before the controller because `Controller.Setup` reads
			// `Persistence.Data`.
			_persistence.Setup(this);
			_controller.Setup(this);

			_persistence.Clear();
		}
	}
}
