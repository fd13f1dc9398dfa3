/*
 * Plays the card pack opening sequence. Each pack in the dictionary given to Show is dropped and
 * opened with its animation prefab. Its cards are then revealed one at a time with a flip and a
 * count-up of the quantity gained, and finally all its cards are laid out in a summary grid.
 * Progress is a State value moved forward by animation callbacks, tween completions and
 * coroutines, while OnUpdate turns each tap into either skipping the running animation or moving
 * to the next step. The pack and card enumerators are shared by all these methods, which read the
 * current pack and card from them. After the last pack the screen hides itself.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class OpenCardsPacksScreen : BetterBehaviour, IUpdatable
    {
        [SerializeField]
        private RectTransform _openCardsPacksPanel;
        [SerializeField]
        private TMPro.TMP_Text _nameText;
        [SerializeField]
        private TMPro.TMP_Text _tapToContinueText;
        [SerializeField]
        private RectTransform _cardContainer;
        [SerializeField]
        private Image _backCardPanel;
        [SerializeField]
        private RectTransform _uniqueCardsPanel;
        [SerializeField]
        private TMPro.TMP_Text _uniqueCardsLeftText;
        [SerializeField]
        private TMPro.TMP_Text _cardQuantityText;
        [SerializeField]
        private TMPro.TMP_Text _cardRarityText;
        [SerializeField]
        private HorizontalLayoutGroup[] _horizontalLayouts;
        [SerializeField]
        private CardPanelQuantity _cardPanelQuantityPrefab;

        private OpenCardsPacksView _context;
        private UpdateNodeInfo _updateNode;
        private bool _isVisible = false;
        private CardPanel _cardPanel = null;
        /// <summary>
        /// Walks the packs passed to Show; each value maps a card model to the quantity that pack
        /// granted.
        /// </summary>
        private IEnumerator<KeyValuePair<CardsPackController, Dictionary<CardModel, int>>> _cardsPackEnumerator = null;
        private CardsPackController _currentCardPack = null;
        private CardsPackAnimationController _currentCardPackAnimation = null;
        /// <summary>
        /// Walks the current pack's cards; DoShowResume resets it and replays the cards for the
        /// summary.
        /// </summary>
        private IEnumerator<KeyValuePair<CardModel, int>> _currentCardQuantityEnumerator = null;
        /// <summary>
        /// Tweens that EndAnimation kills to skip a reveal; each tween removes itself from this
        /// list on completion.
        /// </summary>
        private List<Tweener> _currentTweens = new List<Tweener>();
        private int _currentCardIndex = 0;
        private State _currentState;
        /// <summary>
        /// Handle of the running reveal coroutine, or null when none runs, so a tap can stop it.
        /// </summary>
        private CoroutineHandle? _currentCoroutineHandle = null;
        private int _uniqueCardsLeft;
        private CardPanelQuantity[] _resumeCardPanels;

        public event Action OnShow;
        public event Action OnHide;

        /// <summary>
        /// Nine summary slots, allocated on first use; DoShowResume places slot i in row i / 3,
        /// giving three rows of three.
        /// </summary>
        private CardPanelQuantity[] ResumeCardPanels
        {
            get
            {
                if (_resumeCardPanels == null)
                {
                    _resumeCardPanels = new CardPanelQuantity[9];
                }
                return _resumeCardPanels;
            }
        }

        public UpdateNodeInfo UpdateNode { get => _updateNode; set => _updateNode = value; }
        public bool IsVisible => _isVisible;

        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }

            // Removes the handlers from a pack animation that still exists, so its events no
            // longer call into this destroyed screen.
            if (_currentCardPackAnimation != null)
            {
                _currentCardPackAnimation.OnIdleCloseEnd -= CurrentCardPackAnimation_OnIdleCloseEnd;
                _currentCardPackAnimation.OnOpeningEnd -= CurrentCardPackAnimation_OnOpeningEnd;
                _currentCardPackAnimation.OnGoAwayEnd -= CurrentCardPackAnimation_OnGoAwayEnd;
            }
        }

        public void OnUpdate()
        {
            // Acts only on the frame a touch goes down. Outside CardPicking, the tap is first
            // passed to the pack animation through NextAnimation. The state then picks the action:
            // CardPicking skips to the revealed card, CardPick moves to the next card, Resuming
            // skips the summary entrance, and Resume closes the pack. In Drop and Opening, a tap
            // reaches only the pack animation.
            if (Singleton<PointerInputController>.Instance.TouchedDown)
            {
                if (_currentState != State.CardPicking)
                {
                    _currentCardPackAnimation.NextAnimation();
                }

                if (_currentState == State.CardPicking)
                {
                    EndPickingCardAnimation();
                }
                else if (_currentState == State.CardPick)
                {
                    EndCard();
                }
                else if (_currentState == State.Resuming)
                {
                    EndResumingAnimation();
                }
                else if (_currentState == State.Resume)
                {
                    EndOpenPack();
                }
            }
        }

        private void OpenNextPack()
        {
            if (_cardsPackEnumerator.MoveNext())
            {
                _currentState = State.Drop;
                Singleton<GameAudioController>.Instance.PlayCardsPackClosedMusic(true, STOP_MODE.ALLOWFADEOUT);
                _currentCardPack = _cardsPackEnumerator.Current.Key;
                _currentCardQuantityEnumerator = _cardsPackEnumerator.Current.Value.GetEnumerator();
                // The count of distinct cards in this pack's result; it goes down by one as each
                // card is dismissed.
                _uniqueCardsLeft = _cardsPackEnumerator.Current.Value.Count;

                _nameText.fontMaterial = _currentCardPack.TextMaterial;
                _nameText.text = _currentCardPack.Name;
                _nameText.gameObject.SetActive(true);
                _tapToContinueText.gameObject.SetActive(true);

                _uniqueCardsPanel.gameObject.SetActive(true);
                _uniqueCardsLeftText.text = _uniqueCardsLeft.ToString();
                // Pulses the counter up to 1.2 and back, two yoyo loops of 0.15 s, about 0.3 s in
                // all.
                _uniqueCardsLeftText.rectTransform.DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

                _currentCardPackAnimation = Instantiate(_currentCardPack.CardsPackPrefab, _openCardsPacksPanel);
                // Set as first sibling so the pack is drawn behind the panel's other children.
                _currentCardPackAnimation.RectTransform.SetAsFirstSibling();
                _currentCardPackAnimation.OnIdleCloseEnd += CurrentCardPackAnimation_OnIdleCloseEnd;
                _currentCardPackAnimation.OnOpeningEnd += CurrentCardPackAnimation_OnOpeningEnd;
                _currentCardPackAnimation.StartAnimation();
            }
            else
            {
                // With no packs left, the shared card panel and the summary slots are reset before
                // hiding.
                _cardPanel.SetEmpty();
                // The ResumeCardPanels property in the loop condition allocates the array, so the
                // direct reads of _resumeCardPanels in the body never hit a null array.
                for (int i = 0; i < ResumeCardPanels.Length; i++)
                {
                    if (_resumeCardPanels[i] != null)
                    {
                        _resumeCardPanels[i].SetAsNull();
                    }
                }

                Hide();
            }
        }

        private void CurrentCardPackAnimation_OnIdleCloseEnd()
        {
            _currentCardPackAnimation.OnIdleCloseEnd -= CurrentCardPackAnimation_OnIdleCloseEnd;

            // The pack has finished its closed phase; OnOpeningEnd later shows the first card.
            _currentState = State.Opening;

            Singleton<GameAudioController>.Instance.PlayCardsPackOpenedMusic(true, STOP_MODE.ALLOWFADEOUT);
        }

        /// <summary>
        /// Skips the reveal by killing its tweens and coroutine, then applying the end values the
        /// tweens target (container at y 1300 and scale 2, front face at full scale) and the full
        /// quantity text.
        /// </summary>
        private void EndPickingCardAnimation()
        {
            EndAnimation();

            _backCardPanel.gameObject.SetActive(false);
            _cardPanel.StopQuantityAnimation();
            _cardPanel.gameObject.SetActive(true);
            _cardPanel.RectTransform.localScale = Vector3.one;
            _cardContainer.anchoredPosition = new Vector2(0, 1300);
            _cardContainer.localScale = new Vector3(2, 2, 1f);
            _cardContainer.gameObject.SetActive(true);

            _cardRarityText.text = string.Format(I2.Loc.ScriptLocalization.Get("Cards.Rarity.Title"), _currentCardQuantityEnumerator.Current.Key.Rarity.Name);
            _cardQuantityText.text = $"x{ _currentCardQuantityEnumerator.Current.Value}";
            _cardRarityText.gameObject.SetActive(true);
            _cardQuantityText.gameObject.SetActive(true);

            _currentState = State.CardPick;
        }

        /// <summary>
        /// Skips the staggered summary entrance; only the first UniqueCards slots were started by
        /// DoShowResume.
        /// </summary>
        private void EndResumingAnimation()
        {
            EndAnimation();

            int length = _cardsPackEnumerator.Current.Key.UniqueCards;
            for (int i = 0; i < length; i++)
            {
                _resumeCardPanels[i].StopShowAnimation();
            }

            _currentState = State.Resume;
        }

        /// <summary>
        /// Only tweens still listed are killed, because finished tweens have already removed
        /// themselves.
        /// </summary>
        private void EndAnimation()
        {
            for (int i = 0; i < _currentTweens.Count; i++)
            {
                _currentTweens[i].Kill();
            }
            _currentTweens.Clear();

            if (_currentCoroutineHandle != null)
            {
                Timing.KillCoroutines(_currentCoroutineHandle.Value);
                _currentCoroutineHandle = null;
            }
        }

        /// <summary>
        /// Slots are created in index order, so the first null slot means no later slot exists.
        /// </summary>
        private void EndOpenPack()
        {
            for (int i = 0; i < ResumeCardPanels.Length; i++)
            {
                CardPanelQuantity cardPanelQuantity = _resumeCardPanels[i];
                if (cardPanelQuantity == null)
                {
                    break;
                }

                cardPanelQuantity.SetAsNull();
            }

            // The pack animation is destroyed here, so each pack gets a fresh prefab instance.
            Destroy(_currentCardPackAnimation.gameObject);
            _currentCardPackAnimation = null;
            _currentCardQuantityEnumerator = null;

            OpenNextPack();
        }

        /// <summary>
        /// Dismisses the shown card, pulses the updated remaining count, and moves to the next card
        /// or the summary.
        /// </summary>
        private void EndCard()
        {
            _cardRarityText.gameObject.SetActive(false);
            _cardQuantityText.gameObject.SetActive(false);
            _cardContainer.gameObject.SetActive(false);

            _uniqueCardsLeft--;
            _uniqueCardsLeftText.text = _uniqueCardsLeft.ToString();
            _uniqueCardsLeftText.rectTransform.DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

            ShowNextCard();
        }

        private void ShowNextCard()
        {
            if(_currentCardQuantityEnumerator.MoveNext())
            {
                _currentState = State.CardPicking;

                Card card = _context.CardsModule.Controller.Cards[_currentCardQuantityEnumerator.Current.Key];
                // Quantity owned before this pack, taking card.Quantity to include the cards just
                // gained. For example, 5 owned with 2 from the pack gives 3. A value of 0 marks a
                // new card and plays the rarity's new-card sound.
                int originQuantity = card.Quantity - _currentCardQuantityEnumerator.Current.Value;

                // Legendary and regular cards use different prefabs, so the panel is rebuilt only
                // when the legendary flag changes and is otherwise reused.
                if(_cardPanel != null && _cardPanel.IsLegendary != card.Model.Rarity.IsLegendary)
                {
                    Destroy(_cardPanel.gameObject);
                    _cardPanel = null;
                }

                if (_cardPanel == null)
                {
                    if (card.Model.Rarity.IsLegendary)
                    {
                        _cardPanel = Instantiate(CardsView.LegendaryCardPanelPrefab, _cardContainer);
                    }
                    else
                    {
                        _cardPanel = Instantiate(CardsView.CardPanelPrefab, _cardContainer);
                    }
                }

                _cardPanel.InitializeWithQuantity(card, originQuantity);

                _backCardPanel.sprite = card.Model.Rarity.BackSprite;
                // Start pose: the container is small at y 700, the back face shows, and the front
                // is squashed to zero width, ready for the flip.
                _cardContainer.anchoredPosition = new Vector2(0, 700);
                _cardContainer.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                _cardPanel.RectTransform.localScale = new Vector3(0f, 1f, 1f);
                _backCardPanel.rectTransform.localScale = Vector3.one;

                _cardPanel.gameObject.SetActive(false);
                _backCardPanel.gameObject.SetActive(true);
                _cardContainer.gameObject.SetActive(true);

                // Declared before assignment so the completion lambda can remove its own tweener
                // from _currentTweens.
                Tweener showScaleTweener = null;
                // Grows the container to scale 2 over 0.6 s, then lets the card panel settle its
                // anchored position.
                showScaleTweener = _cardContainer.DOScale(2, 0.6f).OnComplete(() =>
                {
                    _currentTweens.Remove(showScaleTweener);

                    _cardPanel.SolveAnchoredPosition();
                });
                _currentTweens.Add(showScaleTweener);

                Tweener moveTweener = null;
                // Moves the container up to y 1300 over 0.6 s. On arrival, the quantity animation
                // starts from originQuantity and DoShowQuantityProgress counts up the gained
                // amount.
                moveTweener = _cardContainer.DOAnchorPosY(1300, 0.6f).SetEase(Ease.OutFlash).OnComplete(() =>
                {
                    _currentTweens.Remove(moveTweener);

                    _cardPanel.StartQuantityAnimation(originQuantity);

                    if (originQuantity == 0)
                    {
                        Singleton<GameAudioController>.Instance.PlaySound(RuntimeManager.CreateInstance(card.Model.Rarity.NewSoundKey));
                    }

                    _currentCoroutineHandle  = Timing.RunCoroutine(DoShowQuantityProgress());
                });
                _currentTweens.Add(moveTweener);

                Tweener flipScaleTweener = null;
                // The flip shrinks the back to zero width in 0.25 s, swaps the faces, then widens
                // the front over 0.25 s. It ends at 0.5 s, before the 0.6 s move completes.
                flipScaleTweener = _backCardPanel.rectTransform.DOScaleX(0, 0.25f).SetEase(Ease.InOutQuad).OnComplete(() =>
                {
                    _cardPanel.gameObject.SetActive(true);
                    _backCardPanel.gameObject.SetActive(false);

                    flipScaleTweener = _cardPanel.RectTransform.DOScaleX(1, 0.25f).OnComplete(() =>
                    {
                        _currentTweens.Remove(flipScaleTweener);
                    });
                });
            }
            else
            {
                // With no cards left, the pack plays its last animation, and OnGoAwayEnd then
                // starts the summary.
                _currentState = State.Resuming;

                _currentCardPackAnimation.OnGoAwayEnd += CurrentCardPackAnimation_OnGoAwayEnd;
                _currentCardPackAnimation.LastAnimation();
            }
        }

        /// <summary>
        /// Shows the rarity title, then counts from x1 up to the gained amount every 0.2 s with a
        /// pulse; 3 cards take about 0.6 s. Only then does the state become CardPick.
        /// </summary>
        private IEnumerator<float> DoShowQuantityProgress()
        {
            _cardRarityText.text = string.Format(I2.Loc.ScriptLocalization.Get("Cards.Rarity.Title"), _currentCardQuantityEnumerator.Current.Key.Rarity.Name);

            _cardRarityText.gameObject.SetActive(true);
            _cardQuantityText.gameObject.SetActive(true);

            for (int i = 1; i <= _currentCardQuantityEnumerator.Current.Value; i++)
            {
                _cardQuantityText.text = $"x{i}";
                _cardQuantityText.rectTransform.DOScale(1.2f, 0.1f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

                yield return Timing.WaitForSeconds(0.2f);
            }

            _currentCoroutineHandle = null;
            _currentState = State.CardPick;
        }

        private IEnumerator<float> DoShowResume()
        {
            // Rewinds the card enumerator so the summary lists the same cards in the same order as
            // the reveal.
            _currentCardQuantityEnumerator.Reset();

            _nameText.gameObject.SetActive(false);
            _tapToContinueText.gameObject.SetActive(false);
            _uniqueCardsPanel.gameObject.SetActive(false);

            int length = ResumeCardPanels.Length;
            for (int i = 0; i < length; i++)
            {
                // Each card fills slot i, created in row i / 3 the first time it is needed and
                // reused afterwards. Slots past the pack's card count are cleared, and the loop
                // stops at nine slots.
                if (_currentCardQuantityEnumerator.MoveNext())
                {
                    if (_resumeCardPanels[i] == null)
                    {
                        _resumeCardPanels[i] = Instantiate(_cardPanelQuantityPrefab, _horizontalLayouts[i / 3].transform);
                    }
                    _resumeCardPanels[i].Initialize(_context.CardsModule.Controller.Cards[_currentCardQuantityEnumerator.Current.Key], _currentCardQuantityEnumerator.Current.Value);
                }
                else if (_resumeCardPanels[i] != null)
                {
                    _resumeCardPanels[i].SetAsNull();
                }
            }

            // Rows shown are UniqueCards divided by three, rounded up; for example, 4 unique cards
            // show 2 rows.
            int visibleRows = Mathf.CeilToInt(_cardsPackEnumerator.Current.Key.UniqueCards / 3f);
            for (int i = 0; i < _horizontalLayouts.Length; i++)
            {
                _horizontalLayouts[i].gameObject.SetActive(i < visibleRows);
            }

            int uniqueCards = _cardsPackEnumerator.Current.Key.UniqueCards;
            // Slots start their entrance one after another, 0.1 s apart.
            for (int i = 0; i < uniqueCards; i++)
            {
                _resumeCardPanels[i].StartShowAnimation();

                yield return Timing.WaitForSeconds(0.1f);
            }

            _currentCoroutineHandle = null;
            _currentState = State.Resume;
        }

        private void Hide()
        {
            // The guard makes repeated calls do nothing once the screen is hidden.
            if(_isVisible)
            {
                _isVisible = false;

                _nameText.text = string.Empty;
                _cardsPackEnumerator = null;

                Singleton<UpdateManager>.Instance.Remove(this);
                _openCardsPacksPanel.gameObject.SetActive(false);
                Singleton<GameAudioController>.Instance.PlayGameMusic(true, STOP_MODE.ALLOWFADEOUT);
                CardsView.UnloadCardsPanelsPrefabs();
                OnHide?.Invoke();
            }
        }

        private void CurrentCardPackAnimation_OnOpeningEnd()
        {
            _currentCardPackAnimation.OnOpeningEnd -= CurrentCardPackAnimation_OnOpeningEnd;

            ShowNextCard();
        }

        private void CurrentCardPackAnimation_OnGoAwayEnd()
        {
            _currentCardPackAnimation.OnGoAwayEnd -= CurrentCardPackAnimation_OnGoAwayEnd;

            // Runs the summary as a coroutine whose handle lets a tap during Resuming stop it.
            _currentCoroutineHandle = Timing.RunCoroutine(DoShowResume());
        }

        public void Setup(OpenCardsPacksView context)
        {
            _context = context;
        }

        public void Show(Dictionary<CardsPackController, Dictionary<CardModel, int>> cardsPacks)
        {
            // Ignored while already visible, so a running sequence is never restarted; the
            // enumerator is taken once here and walked by all later steps.
            if (!_isVisible)
            {
                _isVisible = true;
                OnShow?.Invoke();

                _cardsPackEnumerator = cardsPacks.GetEnumerator();

                _cardContainer.gameObject.SetActive(false);
                _openCardsPacksPanel.gameObject.SetActive(true);
                Singleton<UpdateManager>.Instance.Add(this);
                OpenNextPack();
            }
        }

        /// <summary>
        /// Steps of the sequence in the order they occur; OnUpdate dispatches taps on the current
        /// value.
        /// </summary>
        public enum State
        {
            Drop,
            Close,
            Opening,
            CardPicking,
            CardPick,
            Resuming,
            Resume
        }
    }
}
