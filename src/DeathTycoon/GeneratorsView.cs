/*
 * Builds the vertical stack of generator buildings once module data has loaded: Start calls Init
 * at once, or waits for the ModulesManager load event first. Init places the current location's
 * entrance prefab at the top and creates one GeneratorPanel per generator below it. It then sets
 * the draggable camera's scroll limits from the total height, and pans the camera to its start
 * position once no screen is open. It also keeps a global boost slider current by recounting, on
 * every generator level change, how many generators already reach the next breakpoint of the rate
 * or power multiplier tables.
 */
namespace com.RalleVel.DeathTycoon
{
	using DG.Tweening;
	using com.RalleVel.GameFramework;
    using com.RalleVel.GameFramework.Generators;
	using I2.Loc;
	using MEC;
	using System.Collections.Generic;
	using UnityEngine;
    using UnityEngine.UI;
	using Sirenix.OdinInspector;
    using TMPro;

    public class GeneratorsView : MonoBehaviour
	{
		#region Serialized Fields
		[SerializeField, BoxGroup("Modules Dependencies")]
		private ModulesManager _modulesManager = default;
		[SerializeField, BoxGroup("Modules Dependencies")]
		private ExpandGeneratorsModule _expandGeneratorsModule = default;
		[SerializeField, BoxGroup("Modules Dependencies")]
		private PrestigeLocationsModule _prestigeLocationsModule = default;
		[SerializeField, BoxGroup("Views Dependencies")]
		private EconomyView _economyView = default;
		[SerializeField, BoxGroup("UI")]
		private VerticalDraggableCamera _draggableCamera = default;
		[SerializeField, BoxGroup("UI")]
		private float _entranceHeight = 1.4f;
		[SerializeField, BoxGroup("UI")]
		private Transform _entrance = default;
		[SerializeField, BoxGroup("UI")]
		private float _generatorHeight = 1.0f;
		[SerializeField, BoxGroup("UI")]
		private GeneratorPanel _generatorPanelPrefab = default;
		[SerializeField, BoxGroup("UI")]
		private float _scrollingTopPadding = 0.3f;
		[SerializeField, BoxGroup("UI")]
		private float _scrollingBuildingSpacing = 0.15f;
		[SerializeField, BoxGroup("UI")]
		private float _scrollingBottomPadding = 0.5f;
		[SerializeField, BoxGroup("UI")]
		private float _cameraStartPosition = -1.7f;
		[SerializeField, BoxGroup("UI")]
		private Slider _globalBoostSlider = default;
		[SerializeField, BoxGroup("UI")]
		private TMP_Text _globalBoostInfoText = default;
		[SerializeField, BoxGroup("UI")]
		private Sprite _allGeneratorsIcon = default;
		#endregion
		#region Non Serialized Fields
		private GeneratorPanel[] _generatorsPanels = default;
		private CurrencyView _purchaseCurrencyView = default;
		/// <summary>
		/// Screen found open when Init's delayed callback ran. It is kept so the camera pan can
		/// wait for it to hide and its OnHide handler can be removed later.
		/// </summary>
		private ScreenBehaviour _openScreen = default;
		#endregion
		#region Properties
		public Sprite AllGeneratorsIcon => _allGeneratorsIcon;
		public Transform Entrance => _entrance;
		public GeneratorPanel[] GeneratorsPanels => _generatorsPanels;
		public float CameraStartPosition => _cameraStartPosition;
		public ExpandGeneratorsModule ExpandGeneratorsModule => _expandGeneratorsModule;
		public GeneratorsModule GeneratorsModule => _expandGeneratorsModule.Generators;
		public PrestigeLocationsModule PrestigeLocationsModule => _prestigeLocationsModule;
		public EconomyView EconomyView => _economyView;
		public CurrencyView PurchaseCurrencyView => _purchaseCurrencyView;
		#endregion
		#region Methods
		private void PanCamera()
		{
			// Moves only the camera's y to the start position, keeping x and z, with 1.5 passed as
			// the duration.
			_draggableCamera.AutoMove(new Vector3(_draggableCamera.Transform.position.x, _cameraStartPosition, _draggableCamera.Transform.position.z), 1.5f);
		}

		private void Init()
        {
			// With a negative prestige count Init stops here: no entrance, panels or camera limits
			// are set up.
			if (_prestigeLocationsModule.Prestige.Controller.PrestigesCount < 0) return;
			_purchaseCurrencyView = _economyView.GetCurrencyView(GeneratorsModule.PurchaseCurrency);
			float entranceHalfHeight = _entranceHeight / 2.0f;
			float generatorHalfHeight = _generatorHeight / 2.0f;
			// Worked stack with the default sizes (spacing 0.15, entrance 1.4, generator 1.0). The
			// entrance sits at y 0.15 and the height drops to -0.55. The first generator is
			// centred at -1.2 and ends at -1.7; the second is centred at -2.35 and ends at -2.85,
			// so each generator adds 1.15 downward.
			float currentHeight = _scrollingBuildingSpacing;
			_entrance.position = new Vector3(0.0f, currentHeight, -1.0f);
			// The entrance prefab is looked up in Resources by the current location's key with
			// "Entrance" appended.
			Transform entrancePrefab = Resources.Load<Transform>(_prestigeLocationsModule.Manager.CurrentLocation.Key + "Entrance");
			var entranceInstance = Instantiate(entrancePrefab, _entrance, false);
			ParallaxManager.Instance.AddChildren(entranceInstance, currentHeight);
			currentHeight -= entranceHalfHeight;
			_generatorsPanels = new GeneratorPanel[GeneratorsModule.Controller.Generators.Length];
			for (int i = 0; i < GeneratorsModule.Controller.Generators.Length; i++)
			{
				currentHeight -= generatorHalfHeight + _scrollingBuildingSpacing;
				var generatorPanel = Instantiate(_generatorPanelPrefab, new Vector3(0.0f, currentHeight, -1.0f), Quaternion.identity);
				currentHeight -= generatorHalfHeight;
				generatorPanel.Init(this, GeneratorsModule.Controller.Generators[i]);
				_generatorsPanels[i] = generatorPanel;
				// Every level change of any generator recomputes the global boost slider.
				GeneratorsModule.Controller.Generators[i].OnLevelChange += Generator_OnLevelChange;
			}
			SetGlobalBoost();
			_draggableCamera.MaxPosition = entranceHalfHeight;
			// The lower limit is the bottom of the last generator minus the padding. With two
			// generators and the defaults, that is -2.85 - 0.5 = -3.35.
			_draggableCamera.MinPosition = currentHeight - _scrollingBottomPadding;
			_draggableCamera.Init();
			// The camera starts at the bottom of the stack so the later pan scrolls up through the
			// buildings.
			_draggableCamera.MoveTo(new Vector3(_draggableCamera.Transform.position.x, _draggableCamera.MinPosition, _draggableCamera.Transform.position.z));
			// After 0.1 s, tied to the camera's GameObject, the camera pans at once if no screen
			// is open. Otherwise the pan waits until the first open screen hides.
			Timing.CallDelayed(0.1f, () =>
            {
				if (ViewManager.CurrentScreens.Count == 0)
				{
					PanCamera();
				}
				else
				{
					_openScreen = ViewManager.CurrentScreens[0];
					_openScreen.OnHide += CurrentView_OnHide;
				}
			}, _draggableCamera.gameObject);
		}

		/// <summary>
		/// Fills the global boost widgets. It finds the lowest generator level and the first key
		/// above it in each multiplier table, then picks the nearer of the two keys. The slider
		/// shows how many generators have already reached that key.
		/// </summary>
		private void SetGlobalBoost()
		{
			// Stays uint.MaxValue if there are no generators.
			uint minLevel = uint.MaxValue;
			for (int i = 0; i < GeneratorsModule.Controller.Generators.Length; i++)
				if (GeneratorsModule.Controller.Generators[i].Level < minLevel)
					minLevel = GeneratorsModule.Controller.Generators[i].Level;

			// If no key in a table is above minLevel this stays the default pair with key 0, and
			// that table is then left out when choosing the nearer breakpoint below.
			KeyValuePair<int, float> nextRateBroken = new KeyValuePair<int, float>();
			// Takes the first key, in the dictionary's enumeration order, that is above minLevel.
			// For example, with keys 10, 25, 50 and minLevel 12, the result is 25.
			foreach (var item in ((IntFloatDictionaryEquation)GeneratorsModule.Progression.RateMultiplierEquation).IntFloatDictionary)
			{
				if (item.Key > minLevel)
				{
					nextRateBroken = item;
					break;
				}
			}

			KeyValuePair<int, float> nextPowerBroken = new KeyValuePair<int, float>();
			foreach (var item in ((IntFloatDictionaryEquation)GeneratorsModule.Progression.PowerMultiplierEquation).IntFloatDictionary)
			{
				if (item.Key > minLevel)
				{
					nextPowerBroken = item;
					break;
				}
			}

			// A key of 0 means that table had no later breakpoint. For example, rate 25 and power
			// 50 give 25; with both tables at 0 the result is 0.
			int nextBroken = nextRateBroken.Key == 0 ? nextPowerBroken.Key
				: nextPowerBroken.Key == 0 ? nextRateBroken.Key
				: Mathf.Min(nextRateBroken.Key, nextPowerBroken.Key);

			// Counts generators already at or above the breakpoint. For example, levels 30, 12,
			// 40, 25, 26 with a breakpoint of 25 give 4, so the slider reads 4 of 5.
			int remainigLevelsUntilBroken = 0;

			for (int i = 0; i < GeneratorsModule.Controller.Generators.Length; i++)
				if (GeneratorsModule.Controller.Generators[i].Level >= nextBroken)
					remainigLevelsUntilBroken++;

			_globalBoostInfoText.text = string.Format(ScriptLocalization.Get("Generators.GlobalLevelMultiplier.Info"), nextBroken);
			_globalBoostSlider.maxValue = GeneratorsModule.Controller.Generators.Length;
			_globalBoostSlider.value = remainigLevelsUntilBroken;
		}

		#endregion
		#region Events Handlers
		/// <summary>
		/// Runs once when the screen found open at startup hides. It detaches itself, clears the
		/// reference, then pans.
		/// </summary>
		private void CurrentView_OnHide()
		{
			_openScreen.OnHide -= CurrentView_OnHide;
			_openScreen = null;
			PanCamera();
		}

		/// <summary>
		/// One-shot: it unsubscribes before building so Init runs a single time.
		/// </summary>
		private void ModulesManager_OnLoadComplete()
		{
			_modulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
			Init();
		}

		/// <summary>
		/// The size of the level change is ignored; the whole slider is recomputed.
		/// </summary>
		private void Generator_OnLevelChange(uint change) => SetGlobalBoost();

		#endregion
		#region Unity Events Functions
		private void Start()
		{
			if (_modulesManager.IsLoaded)
				Init();
			else
				_modulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
		}

		/// <summary>
		/// Each detach is null-guarded because referenced objects may already be gone during
		/// teardown.
		/// </summary>
		private void OnDestroy()
		{
			if (_modulesManager != null)
				_modulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;

			if (_openScreen != null)
				_openScreen.OnHide -= CurrentView_OnHide;

			if (_expandGeneratorsModule != null && GeneratorsModule != null && GeneratorsModule.Controller != null)
				for (int i = 0; i < GeneratorsModule.Controller.Generators.Length; i++)
					if (GeneratorsModule.Controller.Generators[i] != null)
						GeneratorsModule.Controller.Generators[i].OnLevelChange -= Generator_OnLevelChange;
		}
		#endregion
	}
}
