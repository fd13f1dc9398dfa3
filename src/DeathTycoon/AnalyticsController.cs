/*
 * Records gameplay, monetisation and settings events to the deltaDNA analytics SDK. Setup stores
 * an AnalyticsModule context; Init then starts the SDK if it has not started and subscribes
 * callbacks to static events on game classes and to events on controllers reached through that
 * context. OnDestroy removes those subscriptions. Each callback turns its event arguments into key
 * strings and, where goods change hands, into deltaDNA Product objects for what was received and
 * spent, then calls a private Send method. Every Send method builds a GameEvent or Transaction,
 * attaches the shared snapshot from SetCommonParams, adds its own parameters, records it through
 * DDNA.Instance and writes a debug log line.
 */
using System;
using System.Collections.Generic;
using DeltaDNA;
using Sirenix.OdinInspector;
using UnityEngine;

// DEVNOTE: For Documentation
// https://docs.deltadna.com/advanced-integration/unity/micro-transactions/

/// <summary>
/// Analytics Controller
/// </summary>

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Unity component that holds no game state of its own beyond the context and a logging level.
    /// Setup must be called before Init, because Init and SetCommonParams dereference the context
    /// without checking it for null.
    /// </summary>
    public class AnalyticsController : MonoBehaviour
    {
        #region CONSTS
        /// <summary>
        /// The three SDK start arguments, passed unchanged to StartSDK in Init.
        /// </summary>
        public const string ENVIRONMENT_KEY = "YOUR_ENVIRONMENT_KEY";
        public const string COLLECT_URL = "https://collect00000placeholder.deltadna.net/collect/api";
        public const string ENGAGE_URL = "https://engage00000placeholder.deltadna.net";

        /// <summary>
        /// Event names passed to the GameEvent constructor. Each Send method uses exactly one of
        /// these names.
        /// </summary>
        private const string TAP_EVENT_START = "tapEventStarted";
        private const string TAP_EVENT_COMPLETE = "tapEventCompleted";
        private const string GUI_SCREEN_CHANGE = "screenChange";
        private const string GUI_INTERACTION = "useGUI";
        private const string FTUE_STEP_LANDMARK = "ftueLandmark";
        private const string AD_REQUEST = "customADRequest";
        private const string AD_REQUEST_FAIL = "customADFail";
        private const string AD_START = "customADServed";
        private const string AD_SUCCESS = "customADSuccess";
        private const string AD_INTERRUPT = "customADInterrupt";
        /// <summary>
        /// Format string for the card pack event name, filled with the pack key by
        /// SendBuyCardsPack. A key K gives the event name "openK".
        /// </summary>
        private const string BUY_CARDS_PACK = "open{0}";
        private const string FREE_GEMS_PACK_CLAIM = "openGemsFree";
        private const string BUY = "buy";
        private const string DIE_TAP = "flyingMonsterTap";
        private const string IMPROVE_APPLY = "useRecipes";
        private const string CARD_UPGRADE = "cardUpgrade";
        private const string EXPANSION_REWARD_CLAIM = "expansionClaim";
        private const string OBJECTIVE_REWARD_CLAIM = "goalClaim";
        private const string DAILY_MISSION_CYCLE = "questChange";
        private const string DAILY_MISSION_COMPLETE = "questCompleted";
        private const string DAILY_MISSIONS_REWARD_CLAIM = "openChestRewardDaily";
        private const string RESET = "resetPlay";
        private const string START_FROM_NOTIFICATION = "startFromNotification";
        private const string USE_NOTICE = "useNotice";

        /// <summary>
        /// Names of the settings toggle events. Each of these events carries a single ENABLE
        /// parameter holding the new on/off value.
        /// </summary>
        private const string MUSIC_ENABLE = "musicEnable";
        private const string SOUND_ENABLE = "soundEnable";
        private const string OFFLINE_LIMIT_NOTIFICATIONS_ENABLE = "offlineLimitNotificationsEnable";
        private const string DAILY_MISSIONS_NOTIFICATIONS_ENABLE = "dailyMissionsNotificationsEnable";
        private const string SPECIAL_DEALS_NOTIFICATIONS_ENABLE = "specialDealsNotificationsEnable";
        
        /// <summary>
        /// Parameter names that SetCommonParams attaches to every recorded event, followed by the
        /// event-specific parameter names.
        /// </summary>
        private const string PROGRESS_LOCATIONS_COMPLETED = "progressWorldsCompleted";
        private const string PROGRESS_LOCATIONS_STARS = "progressStars";
        private const string PROGRESS_GENERATORS = "progressStands";
        /// <summary>
        /// Format string filled with a 1-based generator position. The third element of the
        /// generators array is reported as "progressLevelStand3".
        /// </summary>
        private const string PROGRESS_GENERATOR_LEVEL = "progressLevelStand{0}";
        /// <summary>
        /// Together with the next constant, this names the two halves (base and exponent) of the
        /// per-second income split produced by GetBaseExp10.
        /// </summary>
        private const string RESOURCE_INCOME_SOFT_CURRENCY_BASE = "resourceBalanceMultiplier1";
        private const string RESOURCE_INCOME_SOFT_CURRENCY_EXP = "resourceBalanceMultiplier2";
        private const string RESOURCE_BALANCE_HARD_CURRENCY = "resourceBalanceGems";
        private const string RESOURCE_BALANCE_PIGGY_BANK = "resourceBalanceBoxmoney";
        private const string COMMON_SCREEN = "commonScreen";
        private const string COMMON_TUTORIAL_ACTIVE = "commonTutorialActive";
        private const string COMMON_FIRST_SESSION = "commonFirstSession";
        private const string COMMON_JUST_PAID = "commonJustPaid";
        private const string COMMON_TOTAL_VIDEOS = "commonTotalVideos";
        private const string COMMON_TESTING_DIMENSION = "commonABTesting";
        private const string COMMON_USER_LEVEL = "userLevel";
        private const string COMMON_USER_SCORE = "userScore";
        private const string COMMON_USER_EXP = "userXP";
        private const string COMMON_CLIENT_VERSION = "clientVersion";
        /// <summary>
        /// Parameter names added by individual Send methods after the common parameters.
        /// </summary>
        private const string TAP_EVENT_KEY = "tapEventName";
        private const string TAP_EVENT_HITS = "tapEventHits";
        private const string GUI_NEXT_SCREEN = "screenNext";
        private const string GUI_INTERACTOR = "guiInteractor";
        private const string FTUE_STEP_NUMBER = "ftueStepNumber";
        private const string FTUE_STEP_KEY = "ftueStepName";
        private const string AD_TYPE = "customADType";
        private const string AD_KEY = "customADName";
        private const string AD_SCREEN = "customADScreen";
        private const string DIE_KEY = "monsterName";
        private const string GENERATOR_KEY = "standName";
        private const string GENERATOR_LEVEL = "standLevel";
        private const string CARD_KEY = "cardName";
        private const string CARD_LEVEL = "cardLevel";
        private const string OBJECTIVE_REWARD_TYPE = "rewardGoalType";
        private const string MISSION_KEY = "questKey";
        private const string NOTIFICATION_KEY = "notification";
        private const string NOTICE_KEY = "notice";
        private const string NOTICE_TOUCHED = "touched";
        private const string ENABLE = "active";
        
        /// <summary>
        /// Values for the transactionType parameter. SendIap passes PURCHASE to the Transaction.
        /// The other Send methods pass BUY, REWARD or LOSS through SetTransactionParams.
        /// </summary>
        private const string TRANSACTION_TYPE_SALE = "SALE";
        private const string TRANSACTION_TYPE_PURCHASE = "PURCHASE";
        private const string TRANSACTION_TYPE_TRADE = "TRADE";
        private const string TRANSACTION_TYPE_BUY = "BUY";
        private const string TRANSACTION_TYPE_REWARD = "REWARD";
        private const string TRANSACTION_TYPE_PAY = "PAY";
        private const string TRANSACTION_TYPE_LOSS = "LOSS";
        private const string TRANSACTION_TYPE_OTHER = "OTHER";

        /// <summary>
        /// Name and type strings used for the virtual currency and item entries that the callbacks
        /// put into Product objects.
        /// </summary>
        public const string CURRENCY_SOFT_TYPE = "GRIND";
        public const string CURRENCY_SOFT_NAME = "COIN";
        public const string CURRENCY_HARD_TYPE = "PREMIUM";
        public const string CURRENCY_HARD_NAME = "GEM";
        public const string ITEM_CARD_TYPE = "CARD";
        public const string ITEM_TIME_JUMP_TYPE = "TIMEJUMP";
        public const string ITEM_POWER_UP_TYPE = "POWERUP";
        public const string ITEM_RECIPE_TYPE = "RECIPE";
        public const string ITEM_ABSTRACT_TYPE = "ABSTRACT";
        public const string ITEM_MISSION_CYCLE_NAME = "questChange";
        public const string TRANSACTION_FREE_GEMS_NAME = "gemsfree";
        public const string TRANSACTION_GENERATOR_IMPROVE_NAME = "recipes";
        public const string TRANSACTION_EXPANSION_REWARD_CLAIM_NAME = "expansion";
        /// <summary>
        /// Generator key reported by objective reward claims when the objectives controller has no
        /// generator attached.
        /// </summary>
        public const string ALL_GENERATORS_NAME = "allStands";

        /// <summary>
        /// Ad type sent with every rewarded ad event. It is the only ad type this class reports.
        /// </summary>
        private const string AD_TYPE_REWARDED = "VIDEO_REWARD";
        #endregion

        #region FIELDS
        /// <summary>
        /// Set in the inspector and applied to the SDK in Init. It takes effect only when Init is
        /// the call that starts the SDK.
        /// </summary>
        [SerializeField] private DeltaDNA.Logger.Level _loggingLevel;

        /// <summary>
        /// Assigned by Setup. Until then it is null, which is why OnDestroy guards every access to
        /// it.
        /// </summary>
        private AnalyticsModule _context;
        #endregion


        #region MONO BEHAVIOUR
        /// <summary>
        /// Removes each handler that Init adds to game events and to the context controllers. Most
        /// of them are static events, which would otherwise keep this destroyed component reachable
        /// and keep invoking its handlers. In C#, removing a handler that was never added does
        /// nothing, so this method is harmless even if Init never ran.
        /// </summary>
        private void OnDestroy()
        {
            TapEvent.OnEventStart -= TapEvent_OnEventStart;
            TapEvent.OnEventEnd   -= TapEvent_OnEventEnd;

            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;

            CardsPackPanel.OnInteract       -= CardsPackPanel_OnInteract;
            TimeJumpPanel.OnInteract        -= TimeJumpPanel_OnInteract;
            TemporaryBoostPanel.OnInteract  -= TimeBoostPanel_OnInteract;
            DealPanel.OnInteract            -= DealPanel_OnInteract;
            PiggyBankPanel.OnInteract       -= PiggyBankPanel_OnInteract;
            CurrencyPackPanel.OnInteract    -= GemsPackPanel_OnInteract;

            // Each context path is checked link by link. This component can be destroyed before
            // Setup, or while parts of the module are absent.
            if (_context != null && _context.GameState != null && _context.GameState.FtueStateController != null)
            {
                _context.GameState.FtueStateController.OnFirstTimeFlowStepRegister -= GameState_OnFirstTimeFlowStepRegister;
            }

            // Only the AdsModule itself is checked here before its Controller is accessed.
            if (_context != null && _context.AdsModule != null)
            {
                _context.AdsModule.Controller.OnRewardedAdRequest     -= AdsLocator_OnRewardedAdRequest;
                _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
                _context.AdsModule.Controller.OnRewardedAdStart       -= AdsLocator_OnRewardedAdStart;
                _context.AdsModule.Controller.OnRewardedAdClose       -= AdsLocator_OnRewardedAdClose;
            }

            CardsPackConfirmPurchaseScreen.OnConfirmPurchase -= CardsPackConfirmPurchaseView_OnConfirmPurchase;
            FreeCurrencyPacksController.OnFreeGemsPackClaim -= GemsPacksController_OnFreeGemsPackClaim;

            StoreScreen.OnTimeBoostPurchase -= StoreView_OnTimeBoostPurchase;
            StoreScreen.OnTimeJumpPurchase  -= StoreView_OnTimeJumpPurchase;

            // Guards the controller as well as the module before unsubscribing from the purchase
            // result event.
            if (_context != null && _context.InAppPurchases != null && _context.InAppPurchases.Controller != null)
            {
                _context.InAppPurchases.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;
            }

            DynamicInteractiveElement.OnTap -= DynamicInteractiveElement_OnTap;

            if (_context != null && _context.ImproveGenerators && _context.ImproveGenerators.Progression != null)
            {
                _context.ImproveGenerators.Progression.OnImprovementApplied -= ImproveGeneratorProgression_OnImprovementApplied;
            }

            Card.OnPurchaseUpgrade -= Card_OnPurchaseUpgrade;
            ExpandGeneratorController.OnClaimReward -= ExpandGenerator_OnClaimReward;
            GeneratorObjectivesController.OnHardCurrencyRewardClaim -= GeneratorObjectives_OnHardCurrencyRewardClaim;
            GeneratorObjectivesController.OnCardsPackRewardClaim -= GeneratorObjectives_OnCardsPackRewardClaim;

            Mission.OnComplete -= Mission_OnComplete;
            Mission.OnCycle    -= Mission_OnCycle;
            DailyMissionsController.OnRewardClaim -= DailyMissionsController_OnRewardClaim;

            if (_context != null && _context.Prestige != null && _context.Prestige.Controller != null)
            {
                _context.Prestige.Controller.OnPrestige -= PrestigeController_OnPrestige;
            }

            // Manager and Controller are checked separately, so either one can be absent without
            // skipping the other's unsubscription.
            if (_context != null && _context.Notifications != null)
            {
                if (_context.Notifications.Manager != null)
                {
                    _context.Notifications.Manager.OnNotificationClicked -= NotificationsManager_OnNotificationClicked;
                }

                if (_context.Notifications.Controller != null)
                {
                    _context.Notifications.Controller.OnOfflineNotificationsEnabledChange -= NotificationsController_OnOfflineNotificationsEnabledChange;
                    _context.Notifications.Controller.OnMissionsNotificationsEnabledChange -= NotificationsController_OnMissionsNotificationsEnabledChange;
                    _context.Notifications.Controller.OnDealsNotificationsEnabledChange   -= NotificationsController_OnDealsNotificationsEnabledChange;
                }
            }

            if (_context != null && _context.GameAudio != null)
            {
                _context.GameAudio.OnMusicOnChange -= GameAudio_OnMusicOnChange;
                _context.GameAudio.OnSoundOnChange -= GameAudio_OnSoundOnChange;
            }
        }
        #endregion


        #region METHODS
        /// <summary>
        /// Adds the shared state snapshot to any event type derived from GameEvent&lt;T&gt;,
        /// including Transaction. The event is passed by ref so one method serves both types. A
        /// block whose module is null is skipped, so the related parameters are left out of the
        /// event rather than sent as zero. The method reads _context without a null check, so every
        /// Send method requires Setup to have run.
        /// </summary>
        private void SetCommonParams<T>(ref T gameEvent) where T : GameEvent<T>
        {
            // Reports the current location index and its star count from the prestige locations
            // manager.
            if (_context.PrestigeLocations != null)
            {
                gameEvent.AddParam(PROGRESS_LOCATIONS_COMPLETED, _context.PrestigeLocations.Manager.CurrentLocationIndex);
                gameEvent.AddParam(PROGRESS_LOCATIONS_STARS, _context.PrestigeLocations.Manager.CurrentLocationStars);
            }

            // The generator block runs only when both the module and its generators array exist.
            // This includes the income figures, which are read through TemporaryBoost.Controller
            // without a separate check.
            if (_context.Generators != null && _context.Generators.Controller.Generators != null)
            {
                int generatorsWithLevels = 0;
                // Sends one level parameter per generator and counts the generators above level 0.
                // Levels [3, 0, 1] give progressLevelStand1=3, progressLevelStand2=0,
                // progressLevelStand3=1 and progressStands=2.
                for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
                {
                    gameEvent.AddParam(string.Format(PROGRESS_GENERATOR_LEVEL, i + 1), _context.Generators.Controller.Generators[i].Level);

                    if (_context.Generators.Controller.Generators[i].Level > 0)
                    {
                        generatorsWithLevels++;
                    }
                }

                gameEvent.AddParam(PROGRESS_GENERATORS, generatorsWithLevels);

                float incomeBase;
                int incomeExp;
                // While a temporary boost is active, total income is divided by the boost
                // multiplier so the reported figure is unboosted. For example, 2000 per second
                // under a multiplier of 2 is reported as 1000.
                if (_context.TemporaryBoost.Controller.IsBoostActive)
                {
                    // GetBaseExp10 writes the two out values, which become the base and exponent
                    // income parameters sent just below.
                    GameFramework.BigNumbersHelper.GetBaseExp10(_context.Generators.Controller.TotalPowerPerSecond / _context.TemporaryBoost.Controller.PowerMultiplier, out incomeBase, out incomeExp);
                }
                else
                {
                    GameFramework.BigNumbersHelper.GetBaseExp10(_context.Generators.Controller.TotalPowerPerSecond, out incomeBase, out incomeExp);
                }
                gameEvent.AddParam(RESOURCE_INCOME_SOFT_CURRENCY_BASE, incomeBase);
                gameEvent.AddParam(RESOURCE_INCOME_SOFT_CURRENCY_EXP, incomeExp);
            }

            if (_context.HardCurrency != null)
            {
                // The hard currency balance is cast to long before sending.
                gameEvent.AddParam(RESOURCE_BALANCE_HARD_CURRENCY, (long)_context.HardCurrency.Value);
            }

            if (_context.PiggyBank != null)
            {
                // The piggy bank balance is likewise sent as a long.
                gameEvent.AddParam(RESOURCE_BALANCE_PIGGY_BANK, (long)_context.PiggyBank.Controller.CurrencyValue);
            }

            // Constant values are sent for the testing dimension, user score and user XP. Only the
            // screen, tutorial, session, payment, video count, prestige count and version
            // parameters reflect live state.
            gameEvent.AddParam(COMMON_TESTING_DIMENSION, 0);
            // Both the screen and the session flags are read from static members of ViewManager
            // and GameStateManager, not from the context.
            gameEvent.AddParam(COMMON_SCREEN, ViewManager.CurrentScreen);
            gameEvent.AddParam(COMMON_TUTORIAL_ACTIVE, GameStateManager.IsTutorialActive);
            gameEvent.AddParam(COMMON_FIRST_SESSION, GameStateManager.IsFirstSession);
            gameEvent.AddParam(COMMON_JUST_PAID, GameStateManager.JustPaid);
            gameEvent.AddParam(COMMON_TOTAL_VIDEOS, GameStateManager.TotalRewardedAdsCompleted);
            if (_context.Prestige != null)
            {
                // User level is the number of prestiges performed, and is sent only when the
                // Prestige module exists.
                gameEvent.AddParam(COMMON_USER_LEVEL, _context.Prestige.Controller.PrestigesCount);
            }
            gameEvent.AddParam(COMMON_USER_SCORE, 0);
            gameEvent.AddParam(COMMON_USER_EXP, 0);
            // The client version is the Unity application version, the same value Init assigns to
            // the SDK's ClientVersion.
            gameEvent.AddParam(COMMON_CLIENT_VERSION, Application.version);
        }

        /// <summary>
        /// Adds the common snapshot and then the four standard transaction parameters. Callers pass
        /// a new empty Product for whichever side has nothing, so both product parameters are
        /// always present.
        /// </summary>
        private void SetTransactionParams<T>(ref T gameEvent, string transactionName, string transactionType, Product productsReceived, Product productsSpent) where T : GameEvent<T>
        {
            SetCommonParams(ref gameEvent);
            gameEvent.AddParam("transactionName", transactionName);
            gameEvent.AddParam("transactionType", transactionType);
            gameEvent.AddParam("productsReceived", productsReceived);
            gameEvent.AddParam("productsSpent", productsSpent);
        }

        /// <summary>
        /// Records the start of a tap event, keyed by the tap event model key. No transaction data
        /// is attached at this stage.
        /// </summary>
        private void SendTapEventStarted(string tapEventKey)
        {
            GameEvent gameEvent = new GameEvent(TAP_EVENT_START);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(TAP_EVENT_KEY, tapEventKey);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", TAP_EVENT_START, tapEventKey);
        }

        /// <summary>
        /// Records a finished tap event as a REWARD transaction named after the tap key. It also
        /// adds the key again and the tap count; the spent side is empty.
        /// </summary>
        private void SendTapEventCompleted(string tapEventKey, int hits, Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(TAP_EVENT_COMPLETE);

            SetTransactionParams(ref gameEvent, tapEventKey, TRANSACTION_TYPE_REWARD, productsReceived, new Product());
            gameEvent.AddParam(TAP_EVENT_KEY, tapEventKey);
            gameEvent.AddParam(TAP_EVENT_HITS, hits);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", TAP_EVENT_COMPLETE, tapEventKey);
        }

        /// <summary>
        /// Records the screen about to be shown. The common COMMON_SCREEN parameter still holds the
        /// screen being left, because this runs before the change.
        /// </summary>
        private void SendChangeScreen(ViewManager.EScreen nextScreen)
        {
            GameEvent gameEvent = new GameEvent(GUI_SCREEN_CHANGE);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(GUI_NEXT_SCREEN, nextScreen);
        
            DDNA.Instance.RecordEvent(gameEvent);
            Debug.LogNotice("{0}: {1}", GUI_SCREEN_CHANGE, nextScreen);
        }

        /// <summary>
        /// Records a store panel interaction, described by the interactor string built in the panel
        /// callbacks.
        /// </summary>
        private void SendGuiInteraction(string guiInteactor)
        {
            GameEvent gameEvent = new GameEvent(GUI_INTERACTION);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(GUI_INTERACTOR, guiInteactor);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", GUI_INTERACTION, guiInteactor);
        }

        /// <summary>
        /// Records a first-time flow step as both its numeric value and its name.
        /// </summary>
        private void SendFtueLandmark(int ftueNumber, string ftueKey)
        {
            GameEvent gameEvent = new GameEvent(FTUE_STEP_LANDMARK);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(FTUE_STEP_NUMBER, ftueNumber);
            gameEvent.AddParam(FTUE_STEP_KEY, ftueKey);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", FTUE_STEP_LANDMARK, ftueKey);
        }

        /// <summary>
        /// This method and the next four each record a stage of the rewarded ad flow: request,
        /// failure, start, success and interrupt. All five carry the ad type, the ad key and the
        /// screen showing when the event fires.
        /// </summary>
        private void SendAdRequest(string adType, string adKey)
        {
            GameEvent gameEvent = new GameEvent(AD_REQUEST);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(AD_TYPE, adType);
            gameEvent.AddParam(AD_KEY, adKey);
            gameEvent.AddParam(AD_SCREEN, ViewManager.CurrentScreen);
        
            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", AD_REQUEST, adKey);
        }

        private void SendAdRequestFail(string adType, string adKey)
        {
            GameEvent gameEvent = new GameEvent(AD_REQUEST_FAIL);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(AD_TYPE, adType);
            gameEvent.AddParam(AD_KEY, adKey);
            gameEvent.AddParam(AD_SCREEN, ViewManager.CurrentScreen);
        
            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", AD_REQUEST_FAIL, adKey);
        }

        private void SendAdStart(string adType, string adKey)
        {
            GameEvent gameEvent = new GameEvent(AD_START);

            SetCommonParams(ref gameEvent);
        
            gameEvent.AddParam(AD_TYPE, adType);
            gameEvent.AddParam(AD_KEY, adKey);
            gameEvent.AddParam(AD_SCREEN, ViewManager.CurrentScreen);
        
            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", AD_START, adKey);
        }

        /// <summary>
        /// Success is the only ad stage recorded as a REWARD transaction, named by the ad key.
        /// productsReceived may be null here when the ad had no reward data.
        /// </summary>
        private void SendAdSuccess(string adType, string adKey, Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(AD_SUCCESS);

            SetTransactionParams(ref gameEvent, adKey, TRANSACTION_TYPE_REWARD, productsReceived, new Product());
            gameEvent.AddParam(AD_TYPE, adType);
            gameEvent.AddParam(AD_KEY, adKey);
            gameEvent.AddParam(AD_SCREEN, ViewManager.CurrentScreen);
        
            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", AD_SUCCESS, adKey);
        }

        private void SendAdInterrupt(string adType, string adKey)
        {
            GameEvent gameEvent = new GameEvent(AD_INTERRUPT);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(AD_TYPE, adType);
            gameEvent.AddParam(AD_KEY, adKey);
            gameEvent.AddParam(AD_SCREEN, ViewManager.CurrentScreen);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", AD_INTERRUPT, adKey);
        }

        /// <summary>
        /// The event name itself is derived from the pack key, while the transaction name is the
        /// bare key. The transaction type is BUY.
        /// </summary>
        private void SendBuyCardsPack(string cardsPackKey, Product productsReceived, Product productsSpent)
        {
            GameEvent gameEvent = new GameEvent(string.Format(BUY_CARDS_PACK, cardsPackKey));

            SetTransactionParams(ref gameEvent, cardsPackKey, TRANSACTION_TYPE_BUY, productsReceived, productsSpent);

            DDNA.Instance.RecordEvent(gameEvent);

            // BUY_CARDS_PACK serves as the log format, so the log line is the same formatted name
            // as the event.
            Debug.LogNotice(BUY_CARDS_PACK, cardsPackKey);
        }

        /// <summary>
        /// Records a free gems pack claim as a REWARD transaction with a fixed transaction name and
        /// an empty spent side.
        /// </summary>
        private void SendFreeGemsPackClaim(Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(FREE_GEMS_PACK_CLAIM);

            SetTransactionParams(ref gameEvent, TRANSACTION_FREE_GEMS_NAME, TRANSACTION_TYPE_REWARD, productsReceived, new Product());
        
            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(FREE_GEMS_PACK_CLAIM);
        }

        /// <summary>
        /// Generic BUY transaction used for time jumps, power-ups and recipes. Its callbacks build
        /// the transaction name and both products.
        /// </summary>
        private void SendBuy(string transactionName, Product productsReceived, Product productsSpent)
        {
            GameEvent gameEvent = new GameEvent(BUY);

            SetTransactionParams(ref gameEvent, transactionName, TRANSACTION_TYPE_BUY, productsReceived, productsSpent);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", BUY, transactionName);
        }

        /// <summary>
        /// Records a completed real-money purchase as a deltaDNA Transaction instead of a
        /// GameEvent. The spent side is one abstract item named IAP_{transaction}_{location
        /// index}_{stars}; a transaction T at location 2 with 5 stars gives "IAP_T_2_5". Unlike
        /// SetCommonParams, this reads PrestigeLocations without a null check, so it requires that
        /// module.
        /// </summary>
        private void SendIap(InAppPurchaseResult result)
        {
            Product productsSpent = new Product();
            productsSpent.AddItem(
                string.Format("IAP_{0}_{1}_{2}", result.TransactionName,
                              _context.PrestigeLocations.Manager.CurrentLocationIndex,
                              _context.PrestigeLocations.Manager.CurrentLocationStars),
                ITEM_ABSTRACT_TYPE, 1);

            Product productsReceived = new Product();
            // The received side is real currency. Its amount is converted to decimal and then
            // through Product.ConvertCurrency for the given currency type.
            productsReceived.SetRealCurrency(result.CurrencyType, Product.ConvertCurrency(result.CurrencyType, (decimal)result.CurrencyAmmount));

            Transaction transaction = new Transaction(result.TransactionName, TRANSACTION_TYPE_PURCHASE, productsSpent, productsReceived);
            // Store metadata from the purchase result is copied onto the transaction: the id,
            // server, receipt, receipt signature, transactor id (taken from TransactionArea) and
            // product id.
            transaction.SetTransactionId(result.TransactionId);
            transaction.SetServer(result.TransactionServer);
            transaction.SetReceipt(result.TransactionReceipt);
            transaction.SetReceiptSignature(result.TransactionReceiptSignature);
            transaction.SetTransactorId(result.TransactionArea);
            transaction.SetProductId(result.ProductId);

            // The common parameters are added after the transaction is fully built. The ref call
            // works because Transaction meets the GameEvent<T> constraint.
            SetCommonParams(ref transaction);

            DDNA.Instance.RecordEvent(transaction);

            Debug.LogNotice("transaction: {0}", result.TransactionName);
        }

        private void SendDynamicInteractiveElementTap(string dynamicInteractiveElementKey, Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(DIE_TAP);

            // The transaction name prefixes the element key, so a key K gives
            // "flyingmonstertap_K". The raw key is also sent separately.
            SetTransactionParams(ref gameEvent, string.Format("flyingmonstertap_{0}", dynamicInteractiveElementKey), TRANSACTION_TYPE_REWARD, productsReceived, new Product());
            gameEvent.AddParam(DIE_KEY, dynamicInteractiveElementKey);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", DIE_TAP, dynamicInteractiveElementKey);
        }

        /// <summary>
        /// Records a card upgrade as a LOSS transaction, with the received side empty and the hard
        /// currency paid as the spent side.
        /// </summary>
        private void SendCardUpgrade(string cardKey, string cardRarity, int cardLevel, Product productsSpent)
        {
            GameEvent gameEvent = new GameEvent(CARD_UPGRADE);
        
            // The transaction name is rarity and key joined by a hyphen, so rarity R and key K
            // give "R-K". This is the same naming scheme the callbacks use for card item entries.
            SetTransactionParams(ref gameEvent, string.Format("{0}-{1}", cardRarity, cardKey), TRANSACTION_TYPE_LOSS, new Product(), productsSpent);

            gameEvent.AddParam(CARD_KEY, cardKey);
            gameEvent.AddParam(CARD_LEVEL, cardLevel);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", CARD_UPGRADE, cardKey);
        }

        /// <summary>
        /// Records an expansion reward under a fixed transaction name. The generator key and the
        /// level that unlocked the reward are added as separate parameters.
        /// </summary>
        private void SendExpansionRewardClaim(string generatorKey, int generatorLevel, Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(EXPANSION_REWARD_CLAIM);
        
            SetTransactionParams(ref gameEvent, TRANSACTION_EXPANSION_REWARD_CLAIM_NAME, TRANSACTION_TYPE_REWARD, productsReceived, new Product());

            gameEvent.AddParam(GENERATOR_KEY, generatorKey);
            gameEvent.AddParam(GENERATOR_LEVEL, generatorLevel);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}-{2}", EXPANSION_REWARD_CLAIM, generatorKey, generatorLevel);
        }

        /// <summary>
        /// rewardType serves both as the transaction name and, lowercased, as its own parameter.
        /// Hard currency rewards pass "gems"; card pack rewards pass the pack key.
        /// </summary>
        private void SendOjectiveRewardClaim(string generatorKey, int generatorLevel, string rewardType, Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(OBJECTIVE_REWARD_CLAIM);
        
            SetTransactionParams(ref gameEvent, rewardType, TRANSACTION_TYPE_REWARD, productsReceived, new Product());

            gameEvent.AddParam(GENERATOR_KEY, generatorKey);
            gameEvent.AddParam(GENERATOR_LEVEL, generatorLevel);
            gameEvent.AddParam(OBJECTIVE_REWARD_TYPE, rewardType.ToLower());
        
            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}-{2}", OBJECTIVE_REWARD_CLAIM, generatorKey, generatorLevel);
        }

        /// <summary>
        /// Records the daily missions reward, using the card pack key as the transaction name.
        /// </summary>
        private void SendDailyMissionsRewardClaim(string cardsPackKey, Product productsReceived)
        {
            GameEvent gameEvent = new GameEvent(DAILY_MISSIONS_REWARD_CLAIM);
        
            SetTransactionParams(ref gameEvent, cardsPackKey, TRANSACTION_TYPE_REWARD, productsReceived, new Product());

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", DAILY_MISSIONS_REWARD_CLAIM, cardsPackKey);
        }

        /// <summary>
        /// This method and the next record a mission being swapped or completed, identified only by
        /// the mission model key.
        /// </summary>
        private void SendMissionCycle(string missionKey)
        {
            GameEvent gameEvent = new GameEvent(DAILY_MISSION_CYCLE);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(MISSION_KEY, missionKey);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", DAILY_MISSION_CYCLE, missionKey);
        }

        private void SendMissionComplete(string missionKey)
        {
            GameEvent gameEvent = new GameEvent(DAILY_MISSION_COMPLETE);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(MISSION_KEY, missionKey);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice("{0}: {1}", DAILY_MISSION_COMPLETE, missionKey);
        }

        /// <summary>
        /// Records a prestige reset carrying only the common parameters. The snapshot is taken when
        /// OnPrestige fires.
        /// </summary>
        private void SendReset()
        {
            GameEvent gameEvent = new GameEvent(RESET);

            SetCommonParams(ref gameEvent);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(RESET);
        }

        /// <summary>
        /// Adds the label that NotificationsManager_OnNotificationClicked chose for the clicked
        /// notification.
        /// </summary>
        private void SendStartFromNotification(string notificationKey)
        {
            GameEvent gameEvent = new GameEvent(START_FROM_NOTIFICATION);

            SetCommonParams(ref gameEvent);
            gameEvent.AddParam(NOTIFICATION_KEY, notificationKey);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(START_FROM_NOTIFICATION);
        }

        /// <summary>
        /// Records whether a notice was touched, keyed by the label that its callback passes in.
        /// </summary>
        private void SendUseNotice(string noticeKey, bool touched)
        {
            GameEvent gameEvent = new GameEvent(USE_NOTICE);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(NOTICE_KEY, noticeKey);
            gameEvent.AddParam(NOTICE_TOUCHED, touched);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(USE_NOTICE);
        }

        /// <summary>
        /// This method and the four after it record settings toggles. They are identical apart from
        /// the event name, and each carries the new value under ENABLE.
        /// </summary>
        private void SendMusicEnable(bool enable)
        {
            GameEvent gameEvent = new GameEvent(MUSIC_ENABLE);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(ENABLE, enable);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(MUSIC_ENABLE);
        }

        private void SendSoundEnable(bool enable)
        {
            GameEvent gameEvent = new GameEvent(SOUND_ENABLE);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(ENABLE, enable);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(SOUND_ENABLE);
        }

        private void SendOfflineLimitNotificationEnable(bool enable)
        {
            GameEvent gameEvent = new GameEvent(OFFLINE_LIMIT_NOTIFICATIONS_ENABLE);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(ENABLE, enable);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(OFFLINE_LIMIT_NOTIFICATIONS_ENABLE);
        }

        private void SendDailyMissionsNotificationEnable(bool enable)
        {
            GameEvent gameEvent = new GameEvent(DAILY_MISSIONS_NOTIFICATIONS_ENABLE);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(ENABLE, enable);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(DAILY_MISSIONS_NOTIFICATIONS_ENABLE);
        }

        private void SendSpecialDealsNotificationEnable(bool enable)
        {
            GameEvent gameEvent = new GameEvent(SPECIAL_DEALS_NOTIFICATIONS_ENABLE);

            SetCommonParams(ref gameEvent);

            gameEvent.AddParam(ENABLE, enable);

            DDNA.Instance.RecordEvent(gameEvent);

            Debug.LogNotice(SPECIAL_DEALS_NOTIFICATIONS_ENABLE);
        }
        #endregion


        #region CALLBACKS
        /// <summary>
        /// Callbacks translate event arguments into Send calls. The subscriptions are made in Init
        /// and removed in OnDestroy, except the notice handlers, which are only added.
        /// </summary>
        private void TapEvent_OnEventStart(TapEvent tapEvent)
        {
            SendTapEventStarted(tapEvent.Model.Key);
        }

        /// <summary>
        /// Only the soft currency and hard currency chance tap types are recorded; any other type
        /// sends no completion event. Soft currency is entered with quantity 0, while hard currency
        /// uses the event's TapsReward.
        /// </summary>
        private void TapEvent_OnEventEnd(TapEvent tapEvent)
        {
            if (tapEvent.Model.Type == TapEventModel.ETapEventType.SoftCurrencyIncome)
            {
                Product productsReceived = new Product();
                productsReceived.AddVirtualCurrency(CURRENCY_SOFT_NAME, CURRENCY_SOFT_TYPE, 0);
                SendTapEventCompleted(tapEvent.Model.Key, tapEvent.TapsCounter, productsReceived);
            }
            else if (tapEvent.Model.Type == TapEventModel.ETapEventType.HardCurrencyChance)
            {
                Product productsReceived = new Product();
                productsReceived.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, tapEvent.TapsReward);
                SendTapEventCompleted(tapEvent.Model.Key, tapEvent.TapsCounter, productsReceived);
            }
        }

        private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
        {
            SendChangeScreen(nextScreen);
        }

        /// <summary>
        /// Interactor strings combine a fixed prefix with the item key. A card pack key K gives
        /// "tienda_chest_K".
        /// </summary>
        private void CardsPackPanel_OnInteract(CardsPackController cardsPack)
        {
            SendGuiInteraction(string.Format("tienda_chest_{0}", cardsPack.Key));
        }

        private void TimeJumpPanel_OnInteract(TimeJump timeJump)
        {
            SendGuiInteraction(string.Format("tienda_timeJump_{0}", timeJump.Key));
        }

        private void TimeBoostPanel_OnInteract(TemporaryBoost timeBoost)
        {
            SendGuiInteraction(string.Format("tienda_powerUp_{0}", timeBoost.Key));
        }

        private void DealPanel_OnInteract(Deal deal)
        {
        }

        private void PiggyBankPanel_OnInteract()
        {
        }

        private void GemsPackPanel_OnInteract(CurrencyPack gemsPack)
        {
        }

        /// <summary>
        /// The enum's integer value becomes the step number and its name becomes the step key.
        /// </summary>
        private void GameState_OnFirstTimeFlowStepRegister(FtueStateController.EFirstTimeFlowStep step)
        {
            SendFtueLandmark((int)step, step.ToString());
        }

        /// <summary>
        /// The ad key is read from the controller at callback time, so it reflects whichever
        /// rewarded ad is current at that moment.
        /// </summary>
        private void AdsLocator_OnRewardedAdRequest()
        {
            SendAdRequest(AD_TYPE_REWARDED, _context.AdsModule.Controller.CurrentRewardedAdKey);
        }

        private void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            SendAdRequestFail(AD_TYPE_REWARDED, _context.AdsModule.Controller.CurrentRewardedAdKey);
        }

        private void AdsLocator_OnRewardedAdStart()
        {
            SendAdStart(AD_TYPE_REWARDED, _context.AdsModule.Controller.CurrentRewardedAdKey);
        }

        /// <summary>
        /// When the ad closed with a reward, success is recorded; otherwise an interrupt is
        /// recorded. If CurrentAdReward is null, productsReceived stays null. A reward category
        /// other than VirtualCurrency or Item leaves an empty Product.
        /// </summary>
        private void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            if (rewarded)
            {
                Product productsReceived = null;
                if (_context.AdsModule.Controller.CurrentAdReward != null)
                {
                    productsReceived = new Product();

                    switch (_context.AdsModule.Controller.CurrentAdReward.RewardCategory)
                    {
                        case GameFramework.Ads.AdReward.ECategory.VirtualCurrency:
                            productsReceived.AddVirtualCurrency(_context.AdsModule.Controller.CurrentAdReward.RewardKey,
                                                                _context.AdsModule.Controller.CurrentAdReward.RewardType,
                                                                _context.AdsModule.Controller.CurrentAdReward.RewardQuantity);                            
                            break;

                        case GameFramework.Ads.AdReward.ECategory.Item:
                            // Item quantities are cast to int for AddItem. Virtual currency
                            // quantities are passed through without a cast.
                            productsReceived.AddItem(_context.AdsModule.Controller.CurrentAdReward.RewardKey,
                                                     _context.AdsModule.Controller.CurrentAdReward.RewardType,
                                                     (int)_context.AdsModule.Controller.CurrentAdReward.RewardQuantity);
                            break;
                    }
                }

                SendAdSuccess(AD_TYPE_REWARDED, _context.AdsModule.Controller.CurrentRewardedAdKey, productsReceived);
            }
            else
            {
                SendAdInterrupt(AD_TYPE_REWARDED, _context.AdsModule.Controller.CurrentRewardedAdKey);
            }
        }

        /// <summary>
        /// Each card in the dictionary becomes one item entry named rarity-key, using the drawn
        /// count as quantity. The spent side is the pack's hard currency cost.
        /// </summary>
        private void CardsPackConfirmPurchaseView_OnConfirmPurchase(CardsPackController cardsPack, Dictionary<CardModel, int> cardsQuantity)
        {
            Product productsReceived = new Product();
            foreach (KeyValuePair<CardModel, int> pair in cardsQuantity)
            {
                productsReceived.AddItem(string.Format("{0}-{1}", pair.Key.Rarity.ToString(), pair.Key.Key), ITEM_CARD_TYPE, pair.Value);
            }

            Product productsSpent = new Product();
            productsSpent.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, cardsPack.PurchaseCost);

            SendBuyCardsPack(cardsPack.Key, productsReceived, productsSpent);
        }

        /// <summary>
        /// A free pack claim records only the gems received.
        /// </summary>
        private void GemsPacksController_OnFreeGemsPackClaim(CurrencyPack gemsPack)
        {
            Product productsReceived = new Product();
            productsReceived.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, gemsPack.HardCurrencyReward);

            SendFreeGemsPackClaim(productsReceived);
        }

        /// <summary>
        /// The transaction name is "timeJump_" plus the key. One time jump item is received in
        /// exchange for its hard currency cost.
        /// </summary>
        private void StoreView_OnTimeJumpPurchase(TimeJump timeJump)
        {
            Product productsReceived = new Product();
            productsReceived.AddItem(timeJump.Key, ITEM_TIME_JUMP_TYPE, 1);

            Product productsSpent = new Product();
            productsSpent.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, timeJump.PurchaseCost);

            SendBuy(string.Format("timeJump_{0}", timeJump.Key), productsReceived, productsSpent);
        }

        /// <summary>
        /// The same as the time jump handler, but with the "powerUp_" prefix and the power-up item
        /// type.
        /// </summary>
        private void StoreView_OnTimeBoostPurchase(TemporaryBoost timeBoost)
        {
            Product productsReceived = new Product();
            productsReceived.AddItem(timeBoost.Key, ITEM_POWER_UP_TYPE, 1);

            Product productsSpent = new Product();
            productsSpent.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, timeBoost.PurchaseCost);

            SendBuy(string.Format("powerUp_{0}", timeBoost.Key), productsReceived, productsSpent);
        }

        /// <summary>
        /// Failed purchases are ignored, so only successful results reach SendIap.
        /// </summary>
        private void InAppPurchaseController_OnInAppPurchaseEnd(InAppPurchaseResult result)
        {
            if (result.IsSuccess)
            {
                SendIap(result);
            }
        }

        /// <summary>
        /// For reward types other than soft or hard currency, productsReceived stays null and is
        /// sent that way. Soft currency is entered with quantity 0.
        /// </summary>
        private void DynamicInteractiveElement_OnTap(DynamicInteractiveElement dynamicInteractiveElement)
        {
            Product productsReceived = null;

            switch (dynamicInteractiveElement.Model.RewardType)
            {
                case DynamicInteractiveElementModel.ERewardType.SoftCurrency:
                    productsReceived = new Product();
                    productsReceived.AddVirtualCurrency(CURRENCY_SOFT_NAME, CURRENCY_SOFT_TYPE, 0);
                    break;

                case DynamicInteractiveElementModel.ERewardType.HardCurrency:
                    productsReceived = new Product();
                    productsReceived.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, dynamicInteractiveElement.Reward);
                    break;
            }

            SendDynamicInteractiveElementTap(dynamicInteractiveElement.Key, productsReceived);
        }

        private void ImproveGeneratorProgression_OnImprovementApplied(GameFramework.Generators.Improves.Improve improve, GameFramework.Generators.Improves.Improve createdImprove)
        {
            // The key puts the global index first, then the 1-based target index, or 0 when there
            // is no target. GlobalIndex 7 on the target at index 2 gives "7_3", and the
            // transaction becomes "recipe_7_3".
            string improveKey = string.Format("{1}_{0}", improve.Target == null ? 0 : improve.Target.Index + 1, improve.GlobalIndex);

            Product productsReceived = new Product();
            productsReceived.AddItem(improveKey, ITEM_RECIPE_TYPE, 1);

            Product productsSpent = new Product();
            productsSpent.AddVirtualCurrency(CURRENCY_SOFT_NAME, CURRENCY_SOFT_TYPE, 0);

            SendBuy(string.Format("recipe_{0}", improveKey), productsReceived, productsSpent);
        }

        /// <summary>
        /// The card's current Level is sent, as read when the upgrade event fires.
        /// </summary>
        private void Card_OnPurchaseUpgrade(Card card, long hardCurrencyCost)
        {
            Product productsSpent = new Product();
            productsSpent.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, hardCurrencyCost);

            SendCardUpgrade(card.Model.Key, card.Model.Rarity.ToString(), card.Level, productsSpent);
        }

        /// <summary>
        /// The generator key comes from the building's generator model. The level reported is the
        /// expansion's required level cast to int.
        /// </summary>
        private void ExpandGenerator_OnClaimReward(ExpandGeneratorController building, Expansion buildingExpansion)
        {
            Product productsReceived = new Product();
            productsReceived.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, buildingExpansion.CurrencyReward);

            SendExpansionRewardClaim(building.Generator.Model.Key, (int)buildingExpansion.LevelRequired, productsReceived);
        }

        /// <summary>
        /// Generator-specific objectives report their generator's key; an objectives controller
        /// with no generator reports ALL_GENERATORS_NAME.
        /// </summary>
        private void GeneratorObjectives_OnHardCurrencyRewardClaim(GeneratorObjectivesController generatorObjectives, Objective objective)
        {
            Product productsReceived = new Product();
            productsReceived.AddVirtualCurrency(CURRENCY_HARD_NAME, CURRENCY_HARD_TYPE, objective.CurrencyReward);

            SendOjectiveRewardClaim(generatorObjectives.Generator == null ? ALL_GENERATORS_NAME : generatorObjectives.Generator.Model.Key, (int)objective.RequiredGeneratorLevel, "gems", productsReceived);
        }

        /// <summary>
        /// Cards are listed the same way as for pack purchases. The objective's card pack key
        /// becomes the reward type.
        /// </summary>
        private void GeneratorObjectives_OnCardsPackRewardClaim(GeneratorObjectivesController generatorObjectives, Objective objective, Dictionary<CardModel, int> cardsQuantity)
        {
            Product productsReceived = new Product();
            foreach (KeyValuePair<CardModel, int> pair in cardsQuantity)
            {
                productsReceived.AddItem(string.Format("{0}-{1}", pair.Key.Rarity.ToString(), pair.Key.Key), ITEM_CARD_TYPE, pair.Value);
            }

            SendOjectiveRewardClaim(generatorObjectives.Generator == null ? ALL_GENERATORS_NAME : generatorObjectives.Generator.Model.Key, (int)objective.RequiredGeneratorLevel, objective.CardsPackReward.Key, productsReceived);
        }

        /// <summary>
        /// Each card awarded by the daily missions pack is added as an item entry, using the same
        /// rarity-key naming.
        /// </summary>
        private void DailyMissionsController_OnRewardClaim(CardsPack cardsPack, Dictionary<CardModel, int> cardsQuantity)
        {
            Product productsReceived = new Product();
            foreach (KeyValuePair<CardModel, int> pair in cardsQuantity)
            {
                productsReceived.AddItem(string.Format("{0}-{1}", pair.Key.Rarity.ToString(), pair.Key.Key), ITEM_CARD_TYPE, pair.Value);
            }
            SendDailyMissionsRewardClaim(cardsPack.Key, productsReceived);
        }

        private void Mission_OnCycle(Mission mission)
        {
            SendMissionCycle(mission.Model.Key);
        }

        private void Mission_OnComplete(Mission mission)
        {
            SendMissionComplete(mission.Model.Key);
        }

        private void PrestigeController_OnPrestige()
        {
            SendReset();
        }

        /// <summary>
        /// Maps the clicked notification's id to a fixed label. Ids not listed here send no event.
        /// </summary>
        private void NotificationsManager_OnNotificationClicked(UTNotifications.ReceivedNotification notification)
        {
            switch (notification.id)
            {
                case 10:
                    SendStartFromNotification("short_time_reminder");
                    break;

                case 11:
                    SendStartFromNotification("medium_time_reminder");
                    break;

                case 12:
                    SendStartFromNotification("large_time_reminder");
                    break;

                case 20:
                    SendStartFromNotification("offline_reward");
                    break;

                case 30:
                    SendStartFromNotification("new_daily_missions");
                    break;

                case 31:
                    SendStartFromNotification("daily_missions_incomplete");
                    break;

                case 32:
                    SendStartFromNotification("daily_missions_claim_reward");
                    break;

                case 40:
                    SendStartFromNotification("new_deal");
                    break;

                case 41:
                    SendStartFromNotification("deal_over_soon");
                    break;

                case 50:
                    SendStartFromNotification("3d_wire_gift");
                    break;
            }
        }

        private void GameAudio_OnSoundOnChange(bool enable)
        {
            SendSoundEnable(enable);
        }

        private void GameAudio_OnMusicOnChange(bool enable)
        {
            SendMusicEnable(enable);
        }

        private void NotificationsController_OnDealsNotificationsEnabledChange(bool enable)
        {
            SendSpecialDealsNotificationEnable(enable);
        }

        private void NotificationsController_OnMissionsNotificationsEnabledChange(bool enable)
        {
            SendDailyMissionsNotificationEnable(enable);
        }

        private void NotificationsController_OnOfflineNotificationsEnabledChange(bool enable)
        {
            SendOfflineLimitNotificationEnable(enable);
        }

        private void PiggyBankNotice_OnNotice(bool touched)
        {
            SendUseNotice("piggy_bank", touched);
        }

        /// <summary>
        /// The completed flag chooses between the two daily mission notice labels.
        /// </summary>
        private void DailyMissionsNotice_OnNotice(bool completed, bool touched)
        {
            if (completed)
            {
                SendUseNotice("daily_mission_complete", touched);
            }
            else
            {
                SendUseNotice("daily_mission_task_cleared", touched);
            }
        }

        private void PrestigeNotice_OnNotice(bool touched)
        {
            SendUseNotice("open_franchise", touched);
        }

        private void ExpandGeneratorNotice_OnNotice(bool touched)
        {
            SendUseNotice("expansion_reward", touched);
        }

        /// <summary>
        /// Unlike the other notice handlers, the label comes from the tap event model's
        /// AnalyticsKey.
        /// </summary>
        private void TapEventNotice_OnNotice(TapEvent tapEvent, bool touched)
        {
            SendUseNotice(tapEvent.Model.AnalyticsKey, touched);
        }
        #endregion


        #region PUBLIC METHODS
        /// <summary>
        /// Stores the module context that Init, SetCommonParams and the callbacks read. Passing
        /// null here makes those later calls throw.
        /// </summary>
        public void Setup(AnalyticsModule context)
        {
            _context = context;
        }

        /// <summary>
        /// Starts the SDK only if it has not already started, so a later Init does not restart it.
        /// The subscriptions below are added on every call, however, so calling Init twice makes
        /// each event be recorded twice.
        /// </summary>
        public void Init()
        {
            if (!DDNA.Instance.HasStarted)
            {
                // ClientVersion and the logging level are set before StartSDK is called.
                DDNA.Instance.ClientVersion = Application.version;
                DDNA.Instance.SetLoggingLevel(_loggingLevel);
                DDNA.Instance.StartSDK(ENVIRONMENT_KEY, COLLECT_URL, ENGAGE_URL);
            }

            TapEvent.OnEventStart += TapEvent_OnEventStart;
            TapEvent.OnEventEnd   += TapEvent_OnEventEnd;

            ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;

            CardsPackPanel.OnInteract       += CardsPackPanel_OnInteract;
            TimeJumpPanel.OnInteract        += TimeJumpPanel_OnInteract;
            TemporaryBoostPanel.OnInteract  += TimeBoostPanel_OnInteract;
            DealPanel.OnInteract            += DealPanel_OnInteract;
            PiggyBankPanel.OnInteract       += PiggyBankPanel_OnInteract;
            CurrencyPackPanel.OnInteract    += GemsPackPanel_OnInteract;

            // Init checks only that each context module exists before reaching into its
            // controller, while OnDestroy also checks the inner objects.
            if (_context.GameState != null)
            {
                _context.GameState.FtueStateController.OnFirstTimeFlowStepRegister += GameState_OnFirstTimeFlowStepRegister;
            }

            if (_context.AdsModule != null)
            {
                _context.AdsModule.Controller.OnRewardedAdRequest     += AdsLocator_OnRewardedAdRequest;
                _context.AdsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;
                _context.AdsModule.Controller.OnRewardedAdStart       += AdsLocator_OnRewardedAdStart;
                _context.AdsModule.Controller.OnRewardedAdClose       += AdsLocator_OnRewardedAdClose;
            }

            CardsPackConfirmPurchaseScreen.OnConfirmPurchase += CardsPackConfirmPurchaseView_OnConfirmPurchase;
            FreeCurrencyPacksController.OnFreeGemsPackClaim += GemsPacksController_OnFreeGemsPackClaim;

            StoreScreen.OnTimeBoostPurchase += StoreView_OnTimeBoostPurchase;
            StoreScreen.OnTimeJumpPurchase  += StoreView_OnTimeJumpPurchase;

            if (_context.InAppPurchases != null)
            {
                _context.InAppPurchases.Controller.OnInAppPurchaseEnd += InAppPurchaseController_OnInAppPurchaseEnd;
            }

            DynamicInteractiveElement.OnTap += DynamicInteractiveElement_OnTap;

            if (_context.ImproveGenerators != null)
            {
                _context.ImproveGenerators.Progression.OnImprovementApplied += ImproveGeneratorProgression_OnImprovementApplied;
            }

            Card.OnPurchaseUpgrade += Card_OnPurchaseUpgrade;
            ExpandGeneratorController.OnClaimReward += ExpandGenerator_OnClaimReward;
            GeneratorObjectivesController.OnHardCurrencyRewardClaim += GeneratorObjectives_OnHardCurrencyRewardClaim;
            GeneratorObjectivesController.OnCardsPackRewardClaim += GeneratorObjectives_OnCardsPackRewardClaim;

            Mission.OnCycle    += Mission_OnCycle;
            Mission.OnComplete += Mission_OnComplete;
            DailyMissionsController.OnRewardClaim += DailyMissionsController_OnRewardClaim;

            if (_context.Prestige != null)
            {
                _context.Prestige.Controller.OnPrestige += PrestigeController_OnPrestige;
            }

            // Manager and Controller are both used as soon as the Notifications module exists.
            if (_context.Notifications != null)
            {
                _context.Notifications.Manager.OnNotificationClicked += NotificationsManager_OnNotificationClicked;
                _context.Notifications.Controller.OnOfflineNotificationsEnabledChange += NotificationsController_OnOfflineNotificationsEnabledChange;
                _context.Notifications.Controller.OnMissionsNotificationsEnabledChange += NotificationsController_OnMissionsNotificationsEnabledChange;
                _context.Notifications.Controller.OnDealsNotificationsEnabledChange += NotificationsController_OnDealsNotificationsEnabledChange;
            }

            // Each notice source is subscribed only when present in the context.
            if (_context.PiggyBankNotice != null)
            {
                _context.PiggyBankNotice.OnNotice += PiggyBankNotice_OnNotice;
            }

            if (_context.DailyMissionsNotice != null)
            {
                _context.DailyMissionsNotice.OnNotice += DailyMissionsNotice_OnNotice;
            }

            if (_context.PrestigeNotice != null)
            {
                _context.PrestigeNotice.OnNotice += PrestigeNotice_OnNotice;
            }

            if (_context.ExpandGeneratorNotice != null)
            {
                _context.ExpandGeneratorNotice.OnNotice += ExpandGeneratorNotice_OnNotice;
            }

            if (_context.TapEventNotice != null)
            {
                _context.TapEventNotice.OnNotice += TapEventNotice_OnNotice;
            }

            // Music and sound toggles are forwarded to their respective settings events.
            if (_context.GameAudio != null)
            {
                _context.GameAudio.OnMusicOnChange += GameAudio_OnMusicOnChange;
                _context.GameAudio.OnSoundOnChange += GameAudio_OnSoundOnChange;
            }
        }
        #endregion
    }
}
