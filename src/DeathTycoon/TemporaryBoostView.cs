/*
 * Shows the active-boost effects and a countdown panel. On start, it places two side elements at
 * the left and right edges of the camera view. It waits for the boost module to initialize if
 * needed. It then follows the controller's boost change event to show or hide the effects. While a
 * boost is active, it registers with `UpdateManager` so `OnUpdate` refreshes the remaining time
 * each update.
 */
namespace com.RalleVel.DeathTycoon
{
	using com.RalleVel.GameFramework;
	using DG.Tweening;
	using Sirenix.OdinInspector;
	using TMPro;
	using UnityEngine;

	public class TemporaryBoostView : BetterBehaviour, IUpdatable
	{
		[SerializeField, BoxGroup("Modules Dependencies")] private TemporaryBoostModule _temporaryBoostModule;

		[SerializeField, BoxGroup("UI")] private Transform _activeEffects;
		[SerializeField, BoxGroup("UI")] private Transform _leftTimeBoost;
		[SerializeField, BoxGroup("UI")] private Transform _rightTimeBoost;
		[SerializeField, BoxGroup("UI")] private RectTransform _timeBoostPanel;
		[SerializeField, BoxGroup("UI")] private TMP_Text _timeBoostText;
		[SerializeField, BoxGroup("UI")] private Camera _camera;

		private UpdateNodeInfo _nodeInfo;

		public UpdateNodeInfo UpdateNode { get => _nodeInfo; set => _nodeInfo = value; }

		private void OnDestroy()
		{
			if (_temporaryBoostModule != null)
			{
				_temporaryBoostModule.Controller.OnActiveBoostChange -= TimeBoostController_OnActiveBoostChange;
			}
		}

		private void Start()
		{
			// Orthographic size times the aspect ratio gives half the visible width in world
			// units, so the two elements sit at the screen edges.
			float width = _camera.orthographicSize * _camera.pixelWidth / _camera.pixelHeight;
			_leftTimeBoost.localPosition = new Vector3(-width, 0f, 0f);
			_rightTimeBoost.localPosition = new Vector3(width, 0f, 0f);

			// If the module is not ready, `Init` is deferred to its initialize event, which
			// unsubscribes itself after one call.
			if (_temporaryBoostModule.IsInitialized == true)
			{
				Init();
			}
			else
			{
				_temporaryBoostModule.OnInitialize += TemporaryBoostModule_OnInitialize;
			}
		}

		public void OnUpdate()
		{
			// Formats the seconds left using "s", "m", "h" and "d" units. At or past the end it
			// shows "0s.", since the end call may run slightly later.
			if (_temporaryBoostModule.Controller.ActiveBoostEndTime > Time.time)
			{
				_timeBoostText.text = BigNumbersHelper.FormatAsTime(_temporaryBoostModule.Controller.ActiveBoostEndTime - Time.time, true, "s", "m", "h", "d");
			}
			else
			{
				_timeBoostText.text = "0s.";
			}
		}

		private void SetActiveEffects()
		{
			// When a boost is active, the panel slides in to x -20 and the view joins the update
			// loop. When inactive, it slides out to x 295, is turned off after the slide, and
			// leaves the loop.
			if (_temporaryBoostModule.Controller.IsBoostActive == true)
			{
				_activeEffects.gameObject.SetActive(true);
				_timeBoostPanel.gameObject.SetActive(true);
				_timeBoostPanel.DOAnchorPosX(-20f, 0.2f);

				Singleton<UpdateManager>.Instance.Add(this);
			}
			else
			{
				_activeEffects.gameObject.SetActive(false);
				_timeBoostPanel.DOAnchorPosX(295f, 0.2f).OnComplete(() =>
				{
					_timeBoostPanel.gameObject.SetActive(false);
				});

				Singleton<UpdateManager>.Instance.Remove(this);
			}
		}

		private void TimeBoostController_OnActiveBoostChange()
		{
			SetActiveEffects();
		}

		private void TemporaryBoostModule_OnInitialize()
		{
			_temporaryBoostModule.OnInitialize -= TemporaryBoostModule_OnInitialize;
			Init();
		}

		public void Init()
		{
			// Applies the current state once before subscribing, so a boost restored from save is
			// shown without waiting for a change event.
			SetActiveEffects();

			_temporaryBoostModule.Controller.OnActiveBoostChange += TimeBoostController_OnActiveBoostChange;
		}
	}
}
