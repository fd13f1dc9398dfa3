/*
 * Shows a sequence of localized texts one at a time with a typewriter effect, and can slide in a
 * character portrait. Begin resets the index and starts the WriteText coroutine. Next works in two
 * ways: while writing, it reveals the whole text at once; otherwise, if no fade is running, it
 * advances through NextText and ShowNextText, which fades the old text out first. When the index
 * passes the last entry, OnStoryEnd fires and its subscribers are dropped. _isWriting,
 * _currentTextIndex and _fadeTextTweener are the shared state that gates these steps.
 */
using DG.Tweening;
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class StoryText : BetterBehaviour
    {
        #region EVENTS
        /// <summary>
        /// Raised when the index passes the last text. ShowNextText and Clear both drop all
        /// subscribers, so each handler hears it at most once.
        /// </summary>
        public event Action OnStoryEnd;
        /// <summary>
        /// Receives the index of the text being left, before ShowNextText increments it.
        /// </summary>
        public event Action<int> OnTextNext;
        #endregion

        #region VARIABLES
        [SerializeField]
        private float _startDelay;

        [SerializeField]
        private float _minTimeLapse;

        [SerializeField]
        private float _maxTimeLapse;

        [SerializeField]
        private float _commaTimeLapse;

        [SerializeField]
        private float _dotTimeLapse;

        [SerializeField]
        private float _fadeInTime;

        [SerializeField]
        private Image _characterImage;

        [SerializeField]
        private TMPro.TMP_Text _text;

        [SerializeField]
        private Image _nextIcon;

        /// <summary>
        /// Anchored X where Begin places the portrait before tweening it to _characterShowPosition
        /// over 0.15 seconds.
        /// </summary>
        [SerializeField]
        private float _characterHidePosition = -1220f;

        [SerializeField]
        private float _characterShowPosition = -420f;

        [SerializeField]
        private StoryTextInfo[] _textsInfo;

        /// <summary>
        /// Gates only advancing in NextText; Next can still finish a text that is being written.
        /// </summary>
        private bool _canNext = true;

        private int _currentTextIndex;

        private bool _isWriting;

        private CoroutineHandle _writeTextCoroutine;

        /// <summary>
        /// Non-null only while the fade-out between two texts runs; Next ignores presses during
        /// that time.
        /// </summary>
        private Tweener _fadeTextTweener;
        #endregion

        #region PROPERTIES
        public bool CanNext 
        {
            get
            {
                return _canNext;
            }
            set
            {
                _canNext = value;

                if(_nextIcon != null)
                {
                    // The icon shows only when advancing is allowed and there is another text or a
                    // story-end listener to call. For example, with 3 texts, index 3 and no
                    // listener, it stays hidden.
                    _nextIcon.gameObject.SetActive(_canNext && (_currentTextIndex < _textsInfo.Length || OnStoryEnd != null));
                }
            }
        }
        #endregion

        #region MONOBEHAVIOUR
        private void OnDisable()
        {
            // Stops the typing coroutine so it no longer changes the text while the object is
            // disabled.
            Timing.KillCoroutines(_writeTextCoroutine);
        }
        #endregion

        #region PRIVATE METHODS
        private void NextText()
        {
            if (_canNext && _textsInfo != null)
            {
                if (OnTextNext != null)
                {
                    OnTextNext(_currentTextIndex);
                }

                // Leaving the first text, or any text when _fadeInTime is zero, swaps it at once
                // with no fade-out.
                if(_currentTextIndex > 0 && _fadeInTime > 0)
                {
                    _fadeTextTweener = _text.DOFade(0, _fadeInTime).OnComplete(() =>
                    {
                        _fadeTextTweener = null;
                        ShowNextText();
                    });
                }
                else
                {
                    ShowNextText();
                }
            }
        }

        private void ShowNextText()
        {
            // The index is incremented before the check: with 3 texts, leaving index 2 gives 3,
            // which ends the story.
            _currentTextIndex++;

            if (_currentTextIndex < _textsInfo.Length)
            {
                // A zero-duration fade restores full alpha after the fade-out above.
                _text.DOFade(1, 0);
                _writeTextCoroutine = Timing.RunCoroutine(WriteText());
            }
            else
            {
                if(OnStoryEnd != null)
                    OnStoryEnd();

                // Dropping subscribers makes the event fire only once, and makes the next-icon
                // checks treat the story as finished.
                OnStoryEnd = null;
            }
        }

        private IEnumerator<float> WriteText()
        {
            _isWriting = true;
            // The text starts fully hidden. ForceMeshUpdate rebuilds textInfo so that
            // characterCount matches the new string before the reveal loop.
            _text.maxVisibleCharacters = 0;
            _text.text = _textsInfo[_currentTextIndex].Text;
            _text.ForceMeshUpdate();
            // Begin sets the portrait for index 0, so only later texts swap it here.
            if(_characterImage != null && _currentTextIndex > 0)
            {
                _characterImage.sprite = _textsInfo[_currentTextIndex].CharacterSprite;
            }

            if(_startDelay > 0)
            {
                yield return Timing.WaitForSeconds(_startDelay);
            }          

            // Each step reveals one more character, then waits: _dotTimeLapse after a period,
            // _commaTimeLapse after a comma, otherwise a random time between _minTimeLapse and
            // _maxTimeLapse.
            for (int i = 0; i < _text.textInfo.characterCount; i++)
            {
                if (_isWriting)
                {
                    _text.maxVisibleCharacters++;
                    char c = _text.textInfo.characterInfo[i].character;

                    switch (c)
                    {
                        case '.':
                            yield return Timing.WaitForSeconds(_dotTimeLapse);
                            break;
                        case ',':
                            yield return Timing.WaitForSeconds(_commaTimeLapse);
                            break;
                        default:
                            yield return Timing.WaitForSeconds(UnityEngine.Random.Range(_minTimeLapse, _maxTimeLapse));
                            break;
                    }
                    
                }
            }

            // On the last text with no end listener nothing follows, so the icon is hidden once
            // typing finishes.
            if (_nextIcon != null && OnStoryEnd == null && _currentTextIndex >= _textsInfo.Length - 1)
            {
                _nextIcon.gameObject.SetActive(false);
            }

            _isWriting = false;
        }
        #endregion

        #region PUBLIC METHODS
        public void Next()
        {
            // A press while typing completes the current text instead of advancing.
            if (_isWriting)
            {
                _isWriting = false;
                Timing.KillCoroutines(_writeTextCoroutine);
                _text.maxVisibleCharacters = _text.text.Length;
                if (_nextIcon != null && OnStoryEnd == null && _currentTextIndex >= _textsInfo.Length - 1)
                {
                    _nextIcon.gameObject.SetActive(false);
                }
            }
            else if (_fadeTextTweener == null)
            {
                NextText();
            }           
        }

        public void Begin(StoryTextInfo[] storyTextInfo)
        {
            _textsInfo = storyTextInfo;
            Begin();
        }

        public void Begin()
        {
            if (_nextIcon != null)
            {
                _nextIcon.gameObject.SetActive(_canNext);
            }

            if(_characterImage != null)
            {
                var p = _characterImage.rectTransform;
                p.anchoredPosition = new Vector2(_characterHidePosition, p.anchoredPosition.y);
                // Begin reads entry 0 directly, so _textsInfo must hold at least one entry.
                _characterImage.sprite = _textsInfo[0].CharacterSprite;
                _characterImage.gameObject.SetActive(true);
                _characterImage.rectTransform.DOAnchorPosX(_characterShowPosition, 0.15f);
            }        

            _currentTextIndex = 0;
            // A zero-duration fade restores full alpha after a previous story's fade-out.
            _text.DOFade(1, 0);
            _writeTextCoroutine = Timing.RunCoroutine(WriteText());
        }

        public void Clear()
        {
            if (_characterImage != null)
            {
                _characterImage.gameObject.SetActive(false);
            }
            // After Clear, NextText does nothing until texts are supplied again through Begin.
            OnStoryEnd = null;
            _text.text = string.Empty;
            _textsInfo = null;
        }
        #endregion

        #region NESTED CLASSES
        [System.Serializable]
        public class StoryTextInfo
        {
            [SerializeField]
            private Sprite _characterSprite;     

            [SerializeField, I2.Loc.TermsPopup]
            private string _textKey;

            private string _text;

            public Sprite CharacterSprite { get { return _characterSprite; } }
            public string Text
            {
                get
                {
                    // The localized string is looked up on first read and cached; an empty result
                    // is looked up again on the next read.
                    if(string.IsNullOrEmpty(_text))
                    {
                        _text = I2.Loc.ScriptLocalization.Get(_textKey);
                    }

                    return _text;
                }
            }
        }
        #endregion
    }
}
