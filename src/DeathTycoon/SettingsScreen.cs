/*
 * Runs the main settings panel: music and sound toggles, game-services connect/disconnect, buttons
 * that open sub-panels, ranking, achievements, rating and a version line. Setup fills every toggle
 * from the current state and subscribes to UM_GameServiceManager's connection event; Show and Hide
 * animate the overlay and the panel with DOTween. Buttons that open a sub-panel hide the close
 * button and ask SettingsView to show that panel, and SettingsView brings the close button back
 * through ShowCloseButton once the sub-panel hides. Hide tells the view to start hiding at once,
 * and to destroy the screen only when the closing animation ends.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class SettingsScreen : ScreenBehaviour
	{
		public override event Action OnShow;

		public override event Action OnHide;

		/// <summary>
		/// Keeps the game-services switch, the cloud button and the ranking button in step with the
		/// connection state while the screen exists. Any state other than CONNECTED counts as
		/// disconnected.
		/// </summary>
		private void UM_GameServiceManager_OnConnectionStateChnaged(UM_ConnectionState connectionState)
		{
			bool isConnected = connectionState == UM_ConnectionState.CONNECTED;
			this._gameServicesButton_Connected.gameObject.SetActive(isConnected);
			this._gameServicesButton_Disconnected.gameObject.SetActive(!isConnected);
			this._cloudButton.Enabled = isConnected;
			this._rankingButton.Enabled = isConnected;
		}

		public void Setup(SettingsView context)
		{
			this._context = context;
			// The version line pairs Application.version with the device's processor type.
			this._versionText.text = string.Format("version {0} - {1}", Application.version, SystemInfo.processorType);
			this._musicButton_On.gameObject.SetActive(Singleton<GameAudioController>.Instance.IsMusicOn);
			this._musicButton_Off.gameObject.SetActive(!Singleton<GameAudioController>.Instance.IsMusicOn);
			this._soundButton_On.gameObject.SetActive(Singleton<GameAudioController>.Instance.IsSoundOn);
			this._soundButton_Off.gameObject.SetActive(!Singleton<GameAudioController>.Instance.IsSoundOn);
			this._gameServicesButton_Connected.gameObject.SetActive(SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected);
			this._gameServicesButton_Disconnected.gameObject.SetActive(!SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected);
			this._cloudButton.Enabled = SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected;
			this._rankingButton.Enabled = SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected;
			// The handler is removed only in the completion callback of Hide, so the subscription
			// lasts for the whole life of the shown screen.
			UM_GameServiceManager.OnConnectionStateChnaged += this.UM_GameServiceManager_OnConnectionStateChnaged;
		}

		public override bool Show()
		{
			if (!this._isVisible)
			{
				this._isVisible = true;
				Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
				// The close button starts inactive at scale zero and pops in only after the panel
				// finishes opening, so it cannot be pressed mid-animation.
				this._closeButton.gameObject.SetActive(false);
				this._closeButton.RectTransform.localScale = Vector3.zero;
				this._overlayImage.color = new Color(0f, 0f, 0f, 0f);
				this._overlayImage.gameObject.SetActive(true);
				// The overlay fades from fully transparent black to 80 percent opacity over 0.25 s
				// while the panel grows vertically from 0 to 1. OutBack overshoots slightly before
				// settling.
				this._overlayImage.DOFade(0.8f, 0.25f);
				this._settingsPanel.localScale = new Vector3(1f, 0f, 1f);
				this._settingsPanel.gameObject.SetActive(true);
				this._settingsPanel.DOScaleY(1f, 0.25f).SetEase(Ease.OutBack).OnComplete(delegate
				{
					this._closeButton.gameObject.SetActive(true);
					this._closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
				});
				if (this.OnShow != null)
				{
					this.OnShow();
				}
				return true;
			}
			return false;
		}

		public override void Hide()
		{
			if (this._isVisible)
			{
				this._isVisible = false;
				// HideStart runs before the animation, so ViewManager drops the screen and any
				// open sub-panel is hidden right away. Destruction waits for HideEnd in the
				// completion callback.
				this._context.HideStart();
				Singleton<GameAudioController>.Instance.PlayCloseButtonSound();
				// Append followed by Join runs the panel shrink and the overlay fade together over
				// 0.25 s, and the callback fires once both have ended.
				DOTween.Sequence().Append(this._settingsPanel.DOScale(0f, 0.25f)).Join(this._overlayImage.DOFade(0f, 0.25f)).OnComplete(delegate
				{
					UM_GameServiceManager.OnConnectionStateChnaged -= this.UM_GameServiceManager_OnConnectionStateChnaged;
					this._settingsPanel.gameObject.SetActive(false);
					this._overlayImage.gameObject.SetActive(false);
					this._context.HideEnd();
					if (this.OnHide != null)
					{
						this.OnHide();
					}
				});
			}
		}

		/// <summary>
		/// Called by SettingsView when a sub-panel hides. It resets the scale to zero first, so the
		/// pop-in plays from nothing even if the button was left at full size.
		/// </summary>
		public void ShowCloseButton()
		{
			this._closeButton.RectTransform.localScale = Vector3.zero;
			this._closeButton.gameObject.SetActive(true);
			this._closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
		}

		/// <summary>
		/// Each of the four audio handlers writes its flag on GameAudioController, plays the switch
		/// sound and shows only the matching On/Off button.
		/// </summary>
		public void SetMusicOn()
		{
			Singleton<GameAudioController>.Instance.IsMusicOn = true;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._musicButton_On.gameObject.SetActive(true);
			this._musicButton_Off.gameObject.SetActive(false);
		}

		public void SetMusicOff()
		{
			Singleton<GameAudioController>.Instance.IsMusicOn = false;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._musicButton_On.gameObject.SetActive(false);
			this._musicButton_Off.gameObject.SetActive(true);
		}

		public void SetSoundOn()
		{
			Singleton<GameAudioController>.Instance.IsSoundOn = true;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._soundButton_On.gameObject.SetActive(true);
			this._soundButton_Off.gameObject.SetActive(false);
		}

		public void SetSoundOff()
		{
			Singleton<GameAudioController>.Instance.IsSoundOn = false;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._soundButton_On.gameObject.SetActive(false);
			this._soundButton_Off.gameObject.SetActive(true);
		}

		/// <summary>
		/// Hides the close button while a sub-panel is open. SettingsView restores it when that
		/// panel raises OnHide.
		/// </summary>
		public void ShowNotificationsSettings()
		{
			this._closeButton.gameObject.SetActive(false);
			this._context.ShowNotificationsSettings();
		}

		public void ShowLanguageSettings()
		{
			this._closeButton.gameObject.SetActive(false);
			this._context.ShowLanguageSettings();
		}

		public void GameServicesConnect()
		{
			// Only starts the connection. The switch buttons change later, through the
			// connection-state handler, not here.
			SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
		}

		public void GameServicesDisconnect()
		{
			SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Disconnect();
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
		}

		public void ShowCloudSettings()
		{
			this._closeButton.gameObject.SetActive(false);
			this._context.ShowCloudSettings();
		}

		public void ShowRanking()
		{
			Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
			SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI("PrestigeRanking");
		}

		public void ShowAchievements()
		{
			Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
			SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
		}

		public void ShowStatistics()
		{
			this._closeButton.gameObject.SetActive(false);
			this._context.ShowStatistics();
		}

		public void ShowCredits()
		{
			this._closeButton.gameObject.SetActive(false);
			this._context.ShowCredits();
		}

		public void ShowPresets()
		{
			this._closeButton.gameObject.SetActive(false);
			this._context.ShowPresets();
		}

		public void RateUs()
		{
			Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
			Application.OpenURL(RATE_US_URL);
		}

		public void SettingsWarning()
		{
			Singleton<GameAudioController>.Instance.PlayWarningSound();
		}

		private const string RATE_US_URL = "https://play.google.com/store/apps/details?id=com.elmenex.deathtycoon";

		[SerializeField]
		private UnityEngine.UI.Image _overlayImage;

		[SerializeField]
		private RectTransform _settingsPanel;

		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _musicButton_On;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _musicButton_Off;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _soundButton_On;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _soundButton_Off;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _gameServicesButton_Connected;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _gameServicesButton_Disconnected;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _cloudButton;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _rankingButton;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _achievementsButton;

		[SerializeField]
		[BoxGroup("Settings", true, false, 0)]
		private Button _presetsButton;

		[SerializeField]
		private TMP_Text _versionText;

		private bool _isVisible;

		private SettingsView _context;
	}
}
