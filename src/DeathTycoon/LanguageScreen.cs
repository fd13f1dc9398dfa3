/*
 * Lets the player pick English or Spanish. Each language has an On and an Off button, and one
 * button of each pair is active to mark the state. Setup sets the pairs from the localization
 * manager's current language. SetEnglish and SetSpanish switch the language, store the choice in
 * PlayerPrefs under the key Language and flip all four buttons. Show and Hide follow the same
 * once-per-visibility pattern as the other screens, and the owning view unregisters and destroys
 * the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace com.RalleVel.DeathTycoon
{
    public class LanguageScreen : ScreenBehaviour
    {
        [SerializeField] private RectTransform _languagePanel = null;
        [SerializeField] private Button _englishButton_On = null;
        [SerializeField] private Button _englishButton_Off = null;
        [SerializeField] private Button _spanishButton_On = null;
        [SerializeField] private Button _spanishButton_Off = null;
        private LanguageView _context = null;
        private bool _isVisible = false;
        
        public override event Action OnShow;
        public override event Action OnHide;

        public void Setup(LanguageView context)
        {
            _context = context;

            // If the current language is neither of the two, both Off buttons are shown.
            bool isEnglish = I2.Loc.LocalizationManager.CurrentLanguage == "English";
            bool isSpanish = I2.Loc.LocalizationManager.CurrentLanguage == "Spanish";
            _englishButton_On.gameObject.SetActive(isEnglish);
            _englishButton_Off.gameObject.SetActive(!isEnglish);
            _spanishButton_On.gameObject.SetActive(isSpanish);
            _spanishButton_Off.gameObject.SetActive(!isSpanish);
        }

        public void SetEnglish()
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            // Stored in PlayerPrefs as well as being applied to the live localization manager.
            PlayerPrefs.SetString("Language", "English");

            GameAudioController.Instance.PlaySwitchSound();
            _englishButton_On.gameObject.SetActive(true);
            _englishButton_Off.gameObject.SetActive(false);
            _spanishButton_On.gameObject.SetActive(false);
            _spanishButton_Off.gameObject.SetActive(true);
        }

        /// <summary>
        /// Mirror of SetEnglish, with the button pairs reversed.
        /// </summary>
        public void SetSpanish()
        {
            I2.Loc.LocalizationManager.CurrentLanguage = "Spanish";
            PlayerPrefs.SetString("Language", "Spanish");
            GameAudioController.Instance.PlaySwitchSound();
            _englishButton_On.gameObject.SetActive(false);
            _englishButton_Off.gameObject.SetActive(true);
            _spanishButton_On.gameObject.SetActive(true);
            _spanishButton_Off.gameObject.SetActive(false);
        }

        /// <summary>
        /// The panel is activated on every call; the rest runs only when the screen was hidden, and
        /// the true result tells the caller to register it.
        /// </summary>
        public override bool Show()
        {
            _languagePanel.gameObject.SetActive(true);

            if (!_isVisible)
            {
                _isVisible = true;

                GameAudioController.Instance.PlayGenericButtonSound();

                _languagePanel.gameObject.SetActive(true);

                OnShow?.Invoke();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls the owner's HideStart before deactivating the panel and HideEnd after it, then
        /// raises OnHide.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _context.HideStart();

                GameAudioController.Instance.PlayCloseButtonSound();

                _languagePanel.gameObject.SetActive(false);

                _context.HideEnd();

                OnHide?.Invoke();
            }
        }
        
    }
}
