/*
 * Central FMOD playback point for the game's music and sound effects, used as a singleton. Init,
 * run from Start, fetches the music and sounds buses, restores the on/off settings from
 * PlayerPrefs and creates one reusable event instance per effect. The Play...Sound wrappers start
 * those stored instances, while each music request creates a fresh instance. The IsMusicOn and
 * IsSoundOn setters mute or unmute the matching bus, persist the choice and raise a change event.
 * OnDestroy stops everything on both buses and releases the stored instances.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using STOP_MODE = FMOD.Studio.STOP_MODE;
using System;

namespace com.RalleVel.DeathTycoon
{
    public class GameAudioController : Singleton<GameAudioController>
    {
        #region Constants

        /// <summary>
        /// FMOD bus paths fetched in Init. Muting a bus silences every event routed through it, and
        /// that is how the music and sound toggles work without touching single events.
        /// </summary>
        public const string MUSIC_BUS_KEY = "bus:/Music";
        public const string SOUNDS_BUS_KEY = "bus:/Sounds";

        /// <summary>
        /// Music event paths. They are never instanced ahead of time; the music wrappers pass them
        /// to PlayMusic, which builds a new instance on each call.
        /// </summary>
        public const string INTRO_MUSIC_KEY = "event:/Music/IntroMusic";
        public const string GAME_MUSIC_KEY = "event:/Music/GameMusic";
        public const string TAP_EVENT_MUSIC_KEY = "event:/Music/TapEventMusic";
        public const string CARDS_PACK_CLOSED_MUSIC_KEY = "event:/Music/ChestMusic_Closed";
        public const string CARDS_PACK_OPENED_MUSIC_KEY = "event:/Music/ChestMusic_Opened";

        /// <summary>
        /// Effect event paths. The stored instances that Init creates are built from this group and
        /// the UI group below.
        /// </summary>
        public const string BAG_APPEAR_SOUND_KEY = "event:/FX/BagAppear";
        public const string BAG_OPEN_SOUND_KEY = "event:/FX/BagOpen";
        public const string CHEST_DROP_SOUND_KEY = "event:/FX/ChestDrop";
        public const string CHEST_GO_AWAY_SOUND_KEY = "event:/FX/ChestGoAway";
        public const string CHEST_JUMP_SOUND_KEY = "event:/FX/ChestJump";
        public const string CHEST_OPEN_SOUND_KEY = "event:/FX/ChestOpen";
        public const string COLLECT_SOUND_KEY = "event:/FX/Collect";
        public const string CURTAIN_DOWN_SOUND_KEY = "event:/FX/CurtainDown";
        public const string CURTAIN_UP_SOUND_KEY = "event:/FX/CurtainUp";
        public const string EXPANSION_SOUND_KEY = "event:/FX/Expansion";
        public const string HARD_CURRENCY_EXPLOSSION_SOUND_KEY = "event:/FX/HardCurrencyExplossion";
        public const string LEVEL_MULTIPLIER_SOUND_KEY = "event:/FX/LevelMultiplier";
        public const string CARD_NEW_EPIC_SOUND_KEY = "event:/FX/NewCard_Epic";
        public const string CARD_NEW_LEGENDARY_SOUND_KEY = "event:/FX/NewCard_Legendary";
        public const string CARD_NEW_NORMAL_SOUND_KEY = "event:/FX/NewCard_Normal";
        public const string SOFT_CURRENCY_EXPLOSSION_KEY = "event:/FX/SoftCurrencyExplossion";
        public const string SOFT_CURRENCY_EXPEND_KEY = "event:/FX/SoftCurrencySpend";
        public const string TAP_EVENT_APPEAR_SOUND_KEY = "event:/FX/TapEventAppear";
        public const string TAP_EVENT_END_SOUND_KEY = "event:/FX/TapEventEnd";
        public const string TAP_EVENT_START_SOUND_KEY = "event:/FX/TapEventStart";
        public const string TIME_BOOST_MULTIPLIER_SOUND_KEY = "event:/FX/TimeBoostMultiplier";
        public const string MISSION_COMPLETE_SOUND_KEY = "event:/FX/MissionComplete";

        /// <summary>
        /// UI event paths, instanced in Init in the same way as the effects.
        /// </summary>
        public const string BUY_RECIPE_SOUND_KEY = "event:/UI/BuyRecipe";
        public const string CARD_QUANTITY_SLIDER_SOUND_KEY = "event:/UI/CardQuantitySlider";
        public const string CLAIM_BUTTON_SOUND_KEY = "event:/UI/ClaimButton";
        public const string CLOSE_BUTTON_SOUND_KEY = "event:/UI/CloseButton";
        public const string GENERIC_BUTTON_SOUND_KEY = "event:/UI/GenericButton";
        public const string PANEL_CLOSE_SOUND_KEY = "event:/UI/PanelClose";
        public const string PANEL_OPEN_SOUND_KEY = "event:/UI/PanelOpen";
        public const string SWITCH_BUTTON_SOUND_KEY = "event:/UI/SwitchButton";
        public const string TAB_BUTTON_SOUND_KEY = "event:/UI/TabButton";
        public const string UPGRADE_CARD_SOUND_KEY = "event:/UI/UpgradeCard";
        public const string WARNING_SOUND_KEY = "event:/UI/Warning";
        public const string WELCOME_SOUND_KEY = "event:/UI/Welcome";

        #endregion

        #region Members
        /// <summary>
        /// In-memory copies of the saved toggles. Init assigns them directly rather than through
        /// the properties, so loading them fires no change events and writes nothing back.
        /// </summary>
        private bool _isMusicOn;
        private bool _isSoundOn;

        /// <summary>
        /// These handles are valid only after Init. The toggle setters and OnDestroy use them, and
        /// PlayMusic and StopMusic stop tracks through the music bus.
        /// </summary>
        private Bus _musicBus;
        private Bus _soundsBus;

        /// <summary>
        /// One instance per effect, created once in Init and reused on every play. Starting an
        /// instance that is already playing restarts it, so a quickly repeated effect restarts
        /// instead of stacking copies.
        /// </summary>
        private EventInstance _bagAppearEvent;
        private EventInstance _bagOpenEvent;
        private EventInstance _chestDropEvent;
        private EventInstance _chestGoAwayEvent;
        private EventInstance _chestJumpEvent;
        private EventInstance _chestOpenEvent;
        private EventInstance _collectEvent;
        private EventInstance _curtainDownEvent;
        private EventInstance _curtainUpEvent;
        private EventInstance _expansionEvent;
        private EventInstance _levelMultiplierEvent;
        private EventInstance _newCardEpicEvent;
        private EventInstance _newCardLegendaryEvent;
        private EventInstance _newCardNormalEvent;
        private EventInstance _softCurrencySpendEvent;
        private EventInstance _tapEventAppearEvent;
        private EventInstance _tapEventEndEvent;
        private EventInstance _tapEventStartEvent;
        private EventInstance _timeBoostMultiplierEvent;
        private EventInstance _missionCompleteEvent;

        /// <summary>
        /// UI instances follow the same life cycle: created once, restarted on each play, released
        /// in OnDestroy.
        /// </summary>
        private EventInstance _buyRecipeEvent;
        private EventInstance _cardQuantitySliderEvent;
        private EventInstance _claimButtonEvent;
        private EventInstance _closeButtonEvent;
        private EventInstance _genericButtonEvent;
        private EventInstance _panelCloseEvent;
        private EventInstance _panelOpenEvent;
        private EventInstance _switchButtonEvent;
        private EventInstance _tabButtonEvent;
        private EventInstance _upgradeCardEvent;
        private EventInstance _warningEvent;
        private EventInstance _welcomeEvent;

        public bool IsMusicOn
        {
            set
            {
                // Setting the current value does nothing: no mute call, no PlayerPrefs write and
                // no event.
                if (value != _isMusicOn)
                {
                    _isMusicOn = value;
                    // Mute is the inverse of the flag, so music on means the bus is unmuted.
                    _musicBus.setMute(!_isMusicOn);

                    // Saved as 1 or 0 under the Music key, which Init reads back with 1 as the
                    // default.
                    PlayerPrefs.SetInt("Music", _isMusicOn ? 1 : 0);

                    // Raised last, so listeners already find the bus muted or unmuted and the
                    // setting saved.
                    OnMusicOnChange?.Invoke(_isMusicOn);
                }
            }
            get
            {
                return _isMusicOn;
            }
        }

        public bool IsSoundOn
        {
            set
            {
                // Same guard as IsMusicOn: an unchanged value causes no side effects.
                if (value != _isSoundOn)
                {
                    _isSoundOn = value;
                    // Muting the sounds bus silences every stored effect and UI instance at once,
                    // including one that is playing.
                    _soundsBus.setMute(!_isSoundOn);

                    // Saved under the Sound key, which is the key Init reads back.
                    PlayerPrefs.SetInt("Sound", _isSoundOn ? 1 : 0);

                    OnSoundOnChange?.Invoke(_isSoundOn);
                }
            }
            get
            {
                return _isSoundOn;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each event carries the new value. Only the property setters raise them, never Init, so
        /// listeners don't hear about the values loaded at startup.
        /// </summary>
        public event Action<bool> OnSoundOnChange;
        public event Action<bool> OnMusicOnChange;

        private void OnDestroy()
        {
            // IMMEDIATE skips fade-outs, so nothing keeps sounding after this object is destroyed,
            // including untracked music instances that only the bus can reach.
            _musicBus.stopAllEvents(STOP_MODE.IMMEDIATE);
            _soundsBus.stopAllEvents(STOP_MODE.IMMEDIATE);

            // Frees each stored instance in FMOD. After this the handles must not be started
            // again, so play calls must not reach this object once it is being destroyed.
            _bagAppearEvent.release();
            _bagOpenEvent.release();
            _chestDropEvent.release();
            _chestGoAwayEvent.release();
            _chestJumpEvent.release();
            _chestOpenEvent.release();
            _collectEvent.release();
            _curtainDownEvent.release();
            _curtainUpEvent.release();
            _expansionEvent.release();
            _levelMultiplierEvent.release();
            _newCardNormalEvent.release();
            _newCardEpicEvent.release();
            _newCardLegendaryEvent.release();
            _softCurrencySpendEvent.release();
            _tapEventAppearEvent.release();
            _tapEventEndEvent.release();
            _tapEventStartEvent.release();
            _timeBoostMultiplierEvent.release();
            _buyRecipeEvent.release();
            _cardQuantitySliderEvent.release();
            _claimButtonEvent.release();
            _closeButtonEvent.release();
            _genericButtonEvent.release();
            _missionCompleteEvent.release();
            _panelCloseEvent.release();
            _panelOpenEvent.release();
            _switchButtonEvent.release();
            _tabButtonEvent.release();
            _upgradeCardEvent.release();
            _warningEvent.release();
            _welcomeEvent.release();
        }

        private void Start()
        {
            // The buses and stored instances are assigned only when Init runs here.
            Init();
        }

        public void Init()
        {
            // The buses are fetched first because the mute calls just below need them.
            _musicBus = RuntimeManager.GetBus(MUSIC_BUS_KEY);
            _soundsBus = RuntimeManager.GetBus(SOUNDS_BUS_KEY);

            // A missing key reads as 1, so sound and music are both on for a new player.
            _isSoundOn = PlayerPrefs.GetInt("Sound", 1) == 1;
            _soundsBus.setMute(!_isSoundOn);

            _isMusicOn = PlayerPrefs.GetInt("Music", 1) == 1;
            _musicBus.setMute(!_isMusicOn);

            // Each effect gets its single instance now. It is started on demand and released only
            // in OnDestroy.
            _bagAppearEvent = RuntimeManager.CreateInstance(BAG_APPEAR_SOUND_KEY);
            _bagOpenEvent = RuntimeManager.CreateInstance(BAG_OPEN_SOUND_KEY);
            _chestDropEvent = RuntimeManager.CreateInstance(CHEST_DROP_SOUND_KEY);
            _chestGoAwayEvent = RuntimeManager.CreateInstance(CHEST_GO_AWAY_SOUND_KEY);
            _chestJumpEvent = RuntimeManager.CreateInstance(CHEST_JUMP_SOUND_KEY);
            _chestOpenEvent = RuntimeManager.CreateInstance(CHEST_OPEN_SOUND_KEY);
            _collectEvent = RuntimeManager.CreateInstance(COLLECT_SOUND_KEY);
            _curtainDownEvent = RuntimeManager.CreateInstance(CURTAIN_DOWN_SOUND_KEY);
            _curtainUpEvent = RuntimeManager.CreateInstance(CURTAIN_UP_SOUND_KEY);
            _expansionEvent = RuntimeManager.CreateInstance(EXPANSION_SOUND_KEY);
            _levelMultiplierEvent = RuntimeManager.CreateInstance(LEVEL_MULTIPLIER_SOUND_KEY);
            _newCardNormalEvent = RuntimeManager.CreateInstance(CARD_NEW_NORMAL_SOUND_KEY);
            _newCardEpicEvent = RuntimeManager.CreateInstance(CARD_NEW_EPIC_SOUND_KEY);
            _newCardLegendaryEvent = RuntimeManager.CreateInstance(CARD_NEW_LEGENDARY_SOUND_KEY);
            _softCurrencySpendEvent = RuntimeManager.CreateInstance(SOFT_CURRENCY_EXPEND_KEY);
            _tapEventAppearEvent = RuntimeManager.CreateInstance(TAP_EVENT_APPEAR_SOUND_KEY);
            _tapEventEndEvent = RuntimeManager.CreateInstance(TAP_EVENT_END_SOUND_KEY);
            _tapEventStartEvent = RuntimeManager.CreateInstance(TAP_EVENT_START_SOUND_KEY);
            _timeBoostMultiplierEvent = RuntimeManager.CreateInstance(TIME_BOOST_MULTIPLIER_SOUND_KEY);
            _buyRecipeEvent = RuntimeManager.CreateInstance(BUY_RECIPE_SOUND_KEY);
            _cardQuantitySliderEvent = RuntimeManager.CreateInstance(CARD_QUANTITY_SLIDER_SOUND_KEY);
            _claimButtonEvent = RuntimeManager.CreateInstance(CLAIM_BUTTON_SOUND_KEY);
            _closeButtonEvent = RuntimeManager.CreateInstance(CLOSE_BUTTON_SOUND_KEY);
            _genericButtonEvent = RuntimeManager.CreateInstance(GENERIC_BUTTON_SOUND_KEY);
            _missionCompleteEvent = RuntimeManager.CreateInstance(MISSION_COMPLETE_SOUND_KEY);
            _panelCloseEvent = RuntimeManager.CreateInstance(PANEL_CLOSE_SOUND_KEY);
            _panelOpenEvent = RuntimeManager.CreateInstance(PANEL_OPEN_SOUND_KEY);
            _switchButtonEvent = RuntimeManager.CreateInstance(SWITCH_BUTTON_SOUND_KEY);
            _tabButtonEvent = RuntimeManager.CreateInstance(TAB_BUTTON_SOUND_KEY);
            _upgradeCardEvent = RuntimeManager.CreateInstance(UPGRADE_CARD_SOUND_KEY);
            _warningEvent = RuntimeManager.CreateInstance(WARNING_SOUND_KEY);
            _welcomeEvent = RuntimeManager.CreateInstance(WELCOME_SOUND_KEY);
        }

        #region Music

        /// <summary>
        /// With stop true, the default, everything on the music bus is stopped first using
        /// stopMode, so tracks replace each other. With stop false, the new track starts over
        /// whatever is already playing.
        /// </summary>
        public void PlayMusic(string eventKey, bool stop = true, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            if (stop)
            {
                _musicBus.stopAllEvents(stopMode);
            }

            // A new instance on every call. Calling release right after start lets FMOD free it
            // once it stops, so no handle is kept and the track can later be stopped only through
            // the bus.
            EventInstance musicEvent = RuntimeManager.CreateInstance(eventKey);
            musicEvent.start();
            musicEvent.release();
        }

        /// <summary>
        /// Reaches tracks started by PlayMusic even though no handle to them was kept.
        /// </summary>
        public void StopMusic(STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            _musicBus.stopAllEvents(stopMode);
        }
        #endregion

        #region Sounds
        /// <summary>
        /// Starts the given instance; a stored instance that is already playing restarts from its
        /// beginning.
        /// </summary>
        public void PlaySound(EventInstance soundInstance)
        {
            soundInstance.start();
        }

        /// <summary>
        /// ALLOWFADEOUT lets the event play its own fade or release before stopping, while
        /// IMMEDIATE cuts it off at once.
        /// </summary>
        public void StopSound(EventInstance soundInstance, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            soundInstance.stop(stopMode);
        }
        #endregion

        #region Musics
        /// <summary>
        /// The music wrappers only fix the event path; stop and stopMode go straight to PlayMusic.
        /// For example, PlayGameMusic() fades out whatever is on the music bus and then starts the
        /// game track.
        /// </summary>
        public void PlayIntroMusic(bool stop = true, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            PlayMusic(INTRO_MUSIC_KEY, stop, stopMode);
        }

        public void PlayGameMusic(bool stop = true, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            PlayMusic(GAME_MUSIC_KEY, stop, stopMode);
        }

        public void PlayTapEventMusic(bool stop = true, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            PlayMusic(TAP_EVENT_MUSIC_KEY, stop, stopMode);
        }

        /// <summary>
        /// The opened and closed pack tracks are separate events, so switching between them with
        /// the default stop fades one out as the other begins.
        /// </summary>
        public void PlayCardsPackOpenedMusic(bool stop = true, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            PlayMusic(CARDS_PACK_OPENED_MUSIC_KEY, stop, stopMode);
        }

        public void PlayCardsPackClosedMusic(bool stop = true, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            PlayMusic(CARDS_PACK_CLOSED_MUSIC_KEY, stop, stopMode);
        }

        #endregion

        #region Sounds
        /// <summary>
        /// Each sound wrapper takes no arguments and starts its stored instance through PlaySound,
        /// so callers need no FMOD types or event paths.
        /// </summary>
        public void PlaySoftCurrencySpendSound()
        {
            PlaySound(_softCurrencySpendEvent);
        }

        public void PlayBagAppearSound()
        {
            PlaySound(_bagAppearEvent);
        }

        public void PlayBagOpenSound()
        {
            PlaySound(_bagOpenEvent);
        }

        public void PlayCurtainDownSound()
        {
            PlaySound(_curtainDownEvent);
        }

        public void PlayCurtainUpSound()
        {
            PlaySound(_curtainUpEvent);
        }

        public void PlayLevelMultiplierSound()
        {
            PlaySound(_levelMultiplierEvent);
        }

        public void PlayCollectSound()
        {
            PlaySound(_collectEvent);
        }

        public void PlayTapEventAppearSound()
        {
            PlaySound(_tapEventAppearEvent);
        }

        public void PlayTapEventStartSound()
        {
            PlaySound(_tapEventStartEvent);
        }

        public void PlayTapEventEndSound()
        {
            PlaySound(_tapEventEndEvent);
        }

        public void PlayExpansionSound()
        {
            PlaySound(_expansionEvent);
        }

        public void PlayTimeBoostMultiplierSound()
        {
            PlaySound(_timeBoostMultiplierEvent);
        }

        public void PlayChestDropSound()
        {
            PlaySound(_chestDropEvent);
        }

        public void PlayChestOpenSound()
        {
            PlaySound(_chestOpenEvent);
        }

        public void PlayChestJumpSound()
        {
            PlaySound(_chestJumpEvent);
        }

        /// <summary>
        /// There are three new-card sound variants; the caller chooses which one to play.
        /// </summary>
        public void PlayNewCardNormalSound()
        {
            PlaySound(_newCardNormalEvent);
        }

        public void PlayNewCardEpicSound()
        {
            PlaySound(_newCardEpicEvent);
        }

        public void PlayNewCardLegendarySound()
        {
            PlaySound(_newCardLegendaryEvent);
        }

        public void PlayGoAwayChestSound()
        {
            PlaySound(_chestGoAwayEvent);
        }

        public void PlayMissionCompleteSound()
        {
            PlaySound(_missionCompleteEvent);
        }

        /// <summary>
        /// UI sounds play through the sounds bus in the same way as effects, so the IsSoundOn
        /// toggle silences them too.
        /// </summary>
        public void PlayGenericButtonSound()
        {
            PlaySound(_genericButtonEvent);
        }

        public void PlayCloseButtonSound()
        {
            PlaySound(_closeButtonEvent);
        }

        public void PlayWarningSound()
        {
            PlaySound(_warningEvent);
        }

        public void PlayPanelOpenSound()
        {
            PlaySound(_panelOpenEvent);
        }

        public void PlayPanelCloseSound()
        {
            PlaySound(_panelCloseEvent);
        }

        public void PlayBuyRecipeSound()
        {
            PlaySound(_buyRecipeEvent);
        }

        public void PlayWelcomeSound()
        {
            PlaySound(_welcomeEvent);
        }

        public void PlayUpgradeCardSound()
        {
            PlaySound(_upgradeCardEvent);
        }

        public void PlayClaimButtonSound()
        {
            PlaySound(_claimButtonEvent);
        }

        public void PlayTabButtonSound()
        {
            PlaySound(_tabButtonEvent);
        }

        public void PlayCardQuantitySliderSound()
        {
            PlaySound(_cardQuantitySliderEvent);
        }

        public void PlaySwitchSound()
        {
            PlaySound(_switchButtonEvent);
        }
        #endregion
        #endregion
    }
}
