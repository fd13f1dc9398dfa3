/*
 * Wires the card system into the module framework by exposing its manager, controller and
 * persistence components and the generator, prestige, tap event, location and currency modules
 * they depend on. Setup runs the components in dependency order, and InitComponents hooks the
 * controller into generator events.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Prestige;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  public class CardsModule : Module
  {
    [BoxGroup("Components"), SerializeField] private CardsManager _manager;
    [BoxGroup("Components"), SerializeField] private CardsController _controller;
    [BoxGroup("Components"), SerializeField] private CardsPersistenceManager _persistence;

    [BoxGroup("Dependencies"), SerializeField] private GeneratorsModule _generators;
    [BoxGroup("Dependencies"), SerializeField] private PrestigeModule _prestige;
    [BoxGroup("Dependencies"), SerializeField] private TapEventsModule _tapEvents;
    [BoxGroup("Dependencies"), SerializeField] private PrestigeLocationsModule _prestigeLocations;
    [BoxGroup("Dependencies"), SerializeField] private CurrencyController _purchaseCurrency;

    public CardsManager Manager => _manager;
    public CardsController Controller => _controller;
    public CardsPersistenceManager Persistence => _persistence;
    public GeneratorsModule Generators => _generators;
    public PrestigeModule Prestige => _prestige;
    public PrestigeLocationsModule PrestigeLocations => _prestigeLocations;
    public TapEventsModule TapEvents => _tapEvents;
    public CurrencyController PurchaseCurrency => _purchaseCurrency;

    #region Methods

    protected override void InitComponents()
    {
      _controller.Init();
    }

    public override void Setup(ModulesManager gameManager)
    {
      // Persistence is set up first because the controller reads its Data. The manager follows and
      // hands context to each location set before the controller builds cards from those sets.
      // Clear runs only after the controller has consumed the saved data.
      base.Setup(gameManager);

      _persistence.Setup(this);
      _manager.Setup(this);
      _controller.Setup(this);
      
      _persistence.Clear();
    }

    #endregion
  }
}
