/*
 * Runs tutorial highlighting. A dark overlay fades in, and chosen game objects are lifted above it
 * by moving their canvases, sprite masks, sprites and particles onto the "Tutorial" sorting layer,
 * or by reparenting UI rects onto a front canvas. The matching Hide methods put them back on the
 * Layout, Default or UI layers or their saved parents. Helper visuals are loaded from Resources on
 * first property access: the game and UI hands, the story and action text panels, the currency
 * gift and its text effect. Clean destroys them, and the next access recreates them. Several Show
 * methods run their work inside Show's completion callback, so it happens after the overlay fade,
 * or at once if the overlay is already up.
 */
using com.RalleVel.GameFramework;
using DG.Tweening;
using I2.Loc;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class TutorialView : BetterBehaviour
    {
        [BoxGroup("View Dependencies")]
        [SerializeField] private GeneratorsView _generatorsView;
        [BoxGroup("View Dependencies")]
        [SerializeField] private EconomyView _economyView;
        [BoxGroup("UI")]
        [SerializeField] private VerticalDraggableCamera _draggableCamera;
        [BoxGroup("UI")]
        [SerializeField] private Image _overlay;
        [BoxGroup("UI")]
        [SerializeField] private Canvas _frontCanvas;
        /// <summary>
        /// The sorting layer IDs are resolved once in Awake. The Hide methods use them to put
        /// lifted renderers back.
        /// </summary>
        private int _defaultLayer;
        private int _layoutLayer;
        private int _uiLayer;
        private int _tutorialLayer;
        private Transform _gameHand;
        private RectTransform _uiHand;
        private StoryText _storyTextPanel;
        private RectTransform _actionTextPanel;
        private EventTrigger _currencyGift;
        private CurrencyTextEffect _currencyTextEffect;
        /// <summary>
        /// Panels currently lifted by ShowGeneratorPanel. This prevents lifting a panel twice and
        /// lets HideGeneratorPanel ignore panels that were never lifted.
        /// </summary>
        private List<GeneratorPanel> _visibleGeneratorsPanels = new List<GeneratorPanel>();
        private bool _isVisible;
        private Tweener _storyTweener;
        private Tweener _actionTweener;
        /// <summary>
        /// Stores the original parent, sibling index and local position of each rect moved by
        /// ShowRectTransform. Dictionary.Add throws if the same rect is shown twice without
        /// HideRectTransform in between.
        /// </summary>
        private Dictionary<RectTransform, RectTransformOrigin> _visibleComponents = new Dictionary<RectTransform, RectTransformOrigin>();
        /// <summary>
        /// Set inside ShowEntrancePanel's overlay callback and cleared by HideEntrancePanel, so
        /// repeated shows do not redo the layer changes.
        /// </summary>
        private bool _isEntranceVisible;

        /// <summary>
        /// Created lazily with no parent. ShowGameHand later reparents it onto its target. After
        /// Clean sets the field back to null, the next access loads a fresh copy.
        /// </summary>
        public Transform GameHand
        {
            get
            {
                if (_gameHand == null)
                {
                    Transform origin = Resources.Load<Transform>("GameTutorialHand");
                    _gameHand = Instantiate(origin);
                }
                return _gameHand;
            }
        }
        /// <summary>
        /// Same lazy pattern as GameHand. ShowUiHand and ShowCurrencyGift reparent it as needed.
        /// </summary>
        public RectTransform UiHand
        {
            get
            {
                if (_uiHand == null)
                {
                    RectTransform origin = Resources.Load<RectTransform>("UiTutorialHand");
                    _uiHand = Instantiate(origin);
                }
                return _uiHand;
            }
        }
        public StoryText StoryTextPanel
        {
            get
            {
                if (_storyTextPanel == null)
                {
                    StoryText origin = Resources.Load<StoryText>("StoryTextPanel");
                    _storyTextPanel = Instantiate(origin, _frontCanvas.transform);
                }
                return _storyTextPanel;
            }
        }
        public RectTransform ActionTextPanel
        {
            get
            {
                if (_actionTextPanel == null)
                {
                    RectTransform origin = Resources.Load<RectTransform>("ActionTextPanel");
                    _actionTextPanel = Instantiate(origin, _frontCanvas.transform);
                }
                return _actionTextPanel;
            }
        }
        public EventTrigger CurrencyGift
        {
            get
            {
                if (_currencyGift == null)
                {
                    EventTrigger origin = Resources.Load<EventTrigger>("CurrencyGift");
                    _currencyGift = Instantiate(origin, _frontCanvas.transform);
                }
                return _currencyGift;
            }
        }
        public CurrencyTextEffect CurrencyTextEffect
        {
            get
            {
                if (_currencyTextEffect == null)
                {
                    CurrencyTextEffect origin = Resources.Load<CurrencyTextEffect>("CurrencyTextEffect");
                    _currencyTextEffect = Instantiate(origin, _frontCanvas.transform);
                }
                return _currencyTextEffect;
            }
        }
        public VerticalDraggableCamera DraggableCamera { get => _draggableCamera; set => _draggableCamera = value; }

        /// <summary>
        /// Slides the story panel from y = -600 to y = 0 in 0.25 s. The text only starts once the
        /// slide ends. Killing the previous tween first stops a pending HideStory slide from
        /// clearing and deactivating the panel after this show.
        /// </summary>
        private void ShowStoryPanel(StoryText.StoryTextInfo[] texts)
        {
            if (_storyTweener != null)
                _storyTweener.Kill();

            StoryTextPanel.RectTransform.anchoredPosition = new Vector2(StoryTextPanel.RectTransform.anchoredPosition.x, -600);
            StoryTextPanel.gameObject.SetActive(true);
            _storyTweener = StoryTextPanel.RectTransform.DOAnchorPosY(0, 0.25f).OnComplete(() =>
            {
                _storyTweener = null;
                StoryTextPanel.Begin(texts);
            });
        }
        /// <summary>
        /// Slides the action panel from y = -500 up to -250 in 0.25 s. Killing the old tween keeps
        /// a pending HideAction from deactivating the panel once the new slide is under way.
        /// </summary>
        private void ShowActionPanel(string textKey)
        {
            ActionTextPanel.anchoredPosition = new Vector2(0, -500);
            if (_actionTweener != null)
                _actionTweener.Kill();

            ActionTextPanel.gameObject.SetActive(true);
            // The text is looked up by localization key on each show, so the panel always displays
            // the current language.
            ActionTextPanel.GetComponentInChildren<TMPro.TMP_Text>().text = ScriptLocalization.Get(textKey);
            _actionTweener = ActionTextPanel.DOAnchorPosY(-250, 0.25f).OnComplete(() =>
            {
                _actionTweener = null;
            });
        }
        /// <summary>
        /// Shows a clickable currency reward over the overlay. The gift pops from scale 0 to 1 with
        /// OutBack over 0.5 s. On click it credits the currency, plays an explosion, the text
        /// effect and a sound, then shrinks away. onPick is invoked without a null check and runs
        /// only after the text effect finishes. The label is built from the currency key and the
        /// formatted amount, e.g. key "Soft" gives a sprite tag named "SoftCurrency" followed by
        /// the amount text.
        /// </summary>
        public void ShowCurrencyGift(CurrencyView currencyView, double currency, Action onPick, bool showHand = false)
        {
            string currencyText = string.Format("<sprite name={0}Currency>{1}", currencyView.CurrencyKey, BigNumbersHelper.FormatWithSuffix(currency, false));

            Show(() =>
            {
                RectTransform giftTransform = CurrencyGift.GetComponent<RectTransform>();
                giftTransform.localScale = Vector3.zero;
                CurrencyGift.gameObject.SetActive(true);

                // The click entry is added only after the pop-in finishes, so taps during the
                // animation do not collect the gift.
                giftTransform.DOScale(1, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    if (showHand)
                    {
                        // The hand is parented to the gift so it scales with it. It is placed at
                        // (-30, -60) relative to the gift and drawn at double size.
                        UiHand.SetParent(giftTransform);
                        UiHand.localPosition = new Vector3(-30, -60);
                        UiHand.localScale = new Vector3(2f, 2f, 1);
                        UiHand.gameObject.SetActive(true);
                    }

                    EventTrigger.Entry trigger = new EventTrigger.Entry();
                    trigger.eventID = EventTriggerType.PointerClick;
                    trigger.callback.AddListener((eventData) =>
                    {
                        // One-shot handler. The listener and its entry are removed on the first
                        // click, so repeated taps cannot add the currency twice.
                        trigger.callback.RemoveAllListeners();
                        CurrencyGift.triggers.Remove(trigger);
                        if (showHand)
                            UiHand.gameObject.SetActive(false);

                        currencyView.Currency.Add(currency);

                        // Only the "Hard" and "Soft" keys get a world-space explosion at the touch
                        // point. Any other key gets just the text effect.
                        if (currencyView.CurrencyKey == "Hard")
                            _economyView.HardCurrencyExplossion(currency, _draggableCamera.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));
                        else if (currencyView.CurrencyKey == "Soft")
                            _economyView.SoftCurrencyExplossion(currency, _draggableCamera.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));

                        CurrencyTextEffect.gameObject.SetActive(true);
                        CurrencyTextEffect.Play(currencyText, () =>
                        {
                            CurrencyTextEffect.gameObject.SetActive(false);
                            onPick.Invoke();
                        });
                        Singleton<GameAudioController>.Instance.PlayBagOpenSound();

                        // The shrink runs alongside the text effect, so the gift can disappear
                        // before onPick fires.
                        giftTransform.DOScale(0, 0.15f).OnComplete(() =>
                        {
                            CurrencyGift.gameObject.SetActive(false);
                        });
                    });
                    CurrencyGift.triggers.Add(trigger);
                });
                // Plays as the pop-in starts, not when it completes.
                Singleton<GameAudioController>.Instance.PlayBagAppearSound();
            });
        }
        private void Awake()
        {
            _defaultLayer = SortingLayer.NameToID("Default");
            _layoutLayer = SortingLayer.NameToID("Layout");
            _uiLayer = SortingLayer.NameToID("UI");
            _tutorialLayer = SortingLayer.NameToID("Tutorial");
        }
        /// <summary>
        /// Fades the overlay to 0.8 alpha over 0.25 s from whatever alpha it currently has. If the
        /// overlay is already visible, onComplete runs synchronously instead. DOKill first stops a
        /// running Hide fade, whose completion would otherwise deactivate the overlay just after it
        /// was reshown.
        /// </summary>
        public void Show(Action onComplete = null)
        {
            if (!_isVisible)
            {
                _isVisible = true;
                _overlay.DOKill();
                _overlay.gameObject.SetActive(true);

                if (onComplete != null)
                    _overlay.DOFade(0.8f, 0.25f).OnComplete(() => onComplete());
                else
                    _overlay.DOFade(0.8f, 0.25f);
            }
            else
            {
                if (onComplete != null)
                    onComplete();
            }
        }
        /// <summary>
        /// Parents the hand to the target's nearest canvas. localPosition is added in world space:
        /// a target at (100, 200, 0) with offset (10, -20, 0) puts the hand at (110, 180, 0). The
        /// rotation is an absolute z angle, not relative to the target.
        /// </summary>
        public void ShowUiHand(RectTransform target, Vector3 localPosition, float rotation, Vector3 scale)
        {
            UiHand.SetParent(target.GetComponentInParent<Canvas>().transform);
            UiHand.position = target.position + localPosition;
            UiHand.rotation = Quaternion.Euler(0, 0, rotation);
            UiHand.localScale = scale;
            UiHand.gameObject.SetActive(true);
        }
        /// <summary>
        /// Position and scale are local to the target. The child SpriteRenderer is only changed
        /// when a non-default order or mask mode is passed, so a later call with defaults keeps
        /// whatever an earlier call set.
        /// </summary>
        public void ShowGameHand(Transform target, Vector3 localPosition, float rotation, Vector3 scale, int sortingOrder = 0, SpriteMaskInteraction maskInteracion = SpriteMaskInteraction.None)
        {
            GameHand.SetParent(target);
            GameHand.localPosition = localPosition;
            GameHand.rotation = Quaternion.Euler(0, 0, rotation);
            GameHand.localScale = scale;
            if (sortingOrder != 0 || maskInteracion != SpriteMaskInteraction.None)
            {
                SpriteRenderer renderer = GameHand.GetComponentInChildren<SpriteRenderer>(true);
                renderer.sortingOrder = sortingOrder;
                renderer.maskInteraction = maskInteracion;
            }
            GameHand.gameObject.SetActive(true);
        }
        /// <summary>
        /// Uses the field rather than GameHand, so hiding never instantiates a hand that was not
        /// shown.
        /// </summary>
        public void HideGameHand()
        {
            if (_gameHand != null)
                _gameHand.gameObject.SetActive(false);
        }
        public void HideUiHand()
        {
            if (_uiHand != null)
                _uiHand.gameObject.SetActive(false);
        }
        /// <summary>
        /// Destroys every helper that exists and resets its field, so the next property access
        /// reloads it. The story and action panels are destroyed at once when idle. If they are
        /// mid-slide, destruction waits until that tween completes.
        /// </summary>
        public void Clean()
        {
            if (_gameHand != null)
            {
                Destroy(_gameHand.gameObject);
                _gameHand = default;
            }
            if (_uiHand != null)
            {
                Destroy(_uiHand.gameObject);
                _uiHand = default;
            }
            if (_storyTextPanel != null)
            {
                if(_storyTweener == null)
                {
                    Destroy(_storyTextPanel.gameObject);
                    _storyTextPanel = default;
                } else
                {
                    _storyTweener.OnComplete(() =>
                    {
                        Destroy(_storyTextPanel.gameObject);
                        _storyTextPanel = default;
                    });
                }
            }
            if (_actionTextPanel != null)
            {
                if (_actionTweener == null)
                {
                    Destroy(_actionTextPanel.gameObject);
                    _actionTextPanel = default;
                } else
                {
                    _actionTweener.OnComplete(() =>
                    {
                        Destroy(_actionTextPanel.gameObject);
                        _actionTextPanel = default;
                    });
                }
            }
            if (_currencyGift != null)
            {
                Destroy(_currencyGift.gameObject);
                _currencyGift = default;
            }
            if (_currencyTextEffect != null)
            {
                Destroy(_currencyTextEffect.gameObject);
                _currencyTextEffect = default;
            }
        }
        /// <summary>
        /// Lifts the entrance's first canvas, sprite mask range, every sprite and every particle
        /// renderer, including inactive children, onto the Tutorial layer once the overlay is up.
        /// </summary>
        public void ShowEntrancePanel()
        {
            Show(() =>
            {
                if (!_isEntranceVisible)
                {
                    _isEntranceVisible = true;
                    // The lookup includes inactive children (true), so hidden parts of the
                    // entrance are lifted too and look right when they are later enabled.
                    Canvas canvas = _generatorsView.Entrance.GetComponentInChildren<Canvas>(true);
                    SpriteMask mask = _generatorsView.Entrance.GetComponentInChildren<SpriteMask>(true);

                    canvas.sortingLayerID = _tutorialLayer;
                    mask.backSortingLayerID = _tutorialLayer;
                    mask.frontSortingLayerID = _tutorialLayer;

                    SpriteRenderer[] renderers = _generatorsView.Entrance.GetComponentsInChildren<SpriteRenderer>(true);
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].sortingLayerID = _tutorialLayer;
                    }

                    ParticleSystemRenderer[] particles = _generatorsView.Entrance.GetComponentsInChildren<ParticleSystemRenderer>(true);
                    for (int i = 0; i < particles.Length; i++)
                    {
                        particles[i].sortingLayerID = _tutorialLayer;
                    }
                }
            });
        }
        /// <summary>
        /// Lifts a generator panel above the overlay. This covers its two canvases, its own sprite
        /// mask, the layout's sprites and particles, the optional building, and the collect
        /// particles and curtain renderers. The membership check makes a repeated call a no-op.
        /// </summary>
        public void ShowGeneratorPanel(GeneratorPanel generatorPanel)
        {
            Show(() =>
            {
                if (!_visibleGeneratorsPanels.Contains(generatorPanel))
                {
                    _visibleGeneratorsPanels.Add(generatorPanel);
                    SpriteMask mask = generatorPanel.GetComponent<SpriteMask>();
                    generatorPanel.PurchaseCanvas.sortingLayerID = _tutorialLayer;
                    generatorPanel.OwnedCanvas.sortingLayerID = _tutorialLayer;
                    mask.backSortingLayerID = _tutorialLayer;
                    mask.frontSortingLayerID = _tutorialLayer;

                    SpriteRenderer[] renderers = generatorPanel.Layout.GetComponentsInChildren<SpriteRenderer>(true);
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].sortingLayerID = _tutorialLayer;
                    }
                    ParticleSystemRenderer[] particles = generatorPanel.Layout.GetComponentsInChildren<ParticleSystemRenderer>(true);
                    for (int i = 0; i < particles.Length; i++)
                    {
                        particles[i].sortingLayerID = _tutorialLayer;
                    }

                    if (generatorPanel.Building != null)
                    {
                        renderers = generatorPanel.Building.GetComponentsInChildren<SpriteRenderer>(true);
                        for (int i = 0; i < renderers.Length; i++)
                        {
                            renderers[i].sortingLayerID = _tutorialLayer;
                        }
                        particles = generatorPanel.Building.GetComponentsInChildren<ParticleSystemRenderer>(true);
                        for (int i = 0; i < particles.Length; i++)
                        {
                            particles[i].sortingLayerID = _tutorialLayer;
                        }
                    }

                    generatorPanel.CollectParticles.sortingLayerID = _tutorialLayer;
                    generatorPanel.CurtainRenderer.sortingLayerID = _tutorialLayer;
                    generatorPanel.CurtainIconRenderer.sortingLayerID = _tutorialLayer;
                }
            });
        }
        /// <summary>
        /// Lifts only the building, immediately and without the overlay. It is not recorded in
        /// _visibleGeneratorsPanels, so HideGeneratorPanel restores it only for a panel that was
        /// also shown with ShowGeneratorPanel.
        /// </summary>
        public void ShowBuilding(GeneratorPanel generatorPanel)
        {
            if (generatorPanel.Building != null)
            {
                SpriteRenderer[] renderers = generatorPanel.Building.GetComponentsInChildren<SpriteRenderer>(true);
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].sortingLayerID = _tutorialLayer;
                }
                ParticleSystemRenderer[] particles = generatorPanel.Building.GetComponentsInChildren<ParticleSystemRenderer>(true);
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].sortingLayerID = _tutorialLayer;
                }
            }
        }
        /// <summary>
        /// Records where the rect was, then reparents it onto the front canvas keeping its world
        /// position. The default sibling index 0 makes it the first child, so later siblings on
        /// that canvas draw over it.
        /// </summary>
        public void ShowRectTransform(RectTransform component, int siblingIndex = 0)
        {
            _visibleComponents.Add(component, new RectTransformOrigin(component.parent, component.GetSiblingIndex(), component.localPosition));
            component.SetParent(_frontCanvas.transform, true);
            component.SetSiblingIndex(siblingIndex);
        }
        /// <summary>
        /// Layer changes wait for the overlay fade, like the other overlay-based Show methods.
        /// </summary>
        public void ShowCanvas(params Canvas[] canvas)
        {
            Show(() =>
            {
                for (int i = 0; i < canvas.Length; i++)
                {
                    canvas[i].sortingLayerID = _tutorialLayer;
                }
            });
        }
        /// <summary>
        /// Reverses ShowGeneratorPanel only for panels in the list. The mask, sprites, particles,
        /// collect particles and curtains return to Layout, while the two canvases return to
        /// Default.
        /// </summary>
        public void HideGeneratorPanel(GeneratorPanel generatorPanel)
        {
            if (_visibleGeneratorsPanels.Contains(generatorPanel))
            {
                _visibleGeneratorsPanels.Remove(generatorPanel);
                SpriteMask mask = generatorPanel.GetComponent<SpriteMask>();
                mask.backSortingLayerID = _layoutLayer;
                mask.frontSortingLayerID = _layoutLayer;

                SpriteRenderer[] renderers = generatorPanel.Layout.GetComponentsInChildren<SpriteRenderer>(true);
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].sortingLayerID = _layoutLayer;
                }
                ParticleSystemRenderer[] particles = generatorPanel.Layout.GetComponentsInChildren<ParticleSystemRenderer>(true);
                for (int i = 0; i < particles.Length; i++)
                {
                    particles[i].sortingLayerID = _layoutLayer;
                }

                if (generatorPanel.Building != null)
                {
                    renderers = generatorPanel.Building.GetComponentsInChildren<SpriteRenderer>(true);
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        renderers[i].sortingLayerID = _layoutLayer;
                    }
                    particles = generatorPanel.Building.GetComponentsInChildren<ParticleSystemRenderer>(true);
                    for (int i = 0; i < particles.Length; i++)
                    {
                        particles[i].sortingLayerID = _layoutLayer;
                    }
                }

                generatorPanel.CollectParticles.sortingLayerID = _layoutLayer;
                generatorPanel.CurtainRenderer.sortingLayerID = _layoutLayer;
                generatorPanel.CurtainIconRenderer.sortingLayerID = _layoutLayer;

                generatorPanel.PurchaseCanvas.sortingLayerID = _defaultLayer;
                generatorPanel.OwnedCanvas.sortingLayerID = _defaultLayer;
            }
        }
        /// <summary>
        /// Runs unguarded on every call. The canvas goes to Default, the mask range to Layout
        /// (back) and Default (front), sprites to Layout, and particles to Default.
        /// </summary>
        public void HideEntrancePanel()
        {
            _isEntranceVisible = false;
            Canvas canvas = _generatorsView.Entrance.GetComponentInChildren<Canvas>(true);
            SpriteMask mask = _generatorsView.Entrance.GetComponentInChildren<SpriteMask>(true);

            canvas.sortingLayerID = _defaultLayer;
            mask.backSortingLayerID = _layoutLayer;
            mask.frontSortingLayerID = _defaultLayer;

            SpriteRenderer[] renderers = _generatorsView.Entrance.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingLayerID = _layoutLayer;
            }

            ParticleSystemRenderer[] particles = _generatorsView.Entrance.GetComponentsInChildren<ParticleSystemRenderer>(true);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].sortingLayerID = _defaultLayer;
            }
        }
        /// <summary>
        /// The end handler is attached before the panel slides in, which also instantiates the
        /// panel if needed. With showOverlay false the panel appears without touching the overlay
        /// state.
        /// </summary>
        public void ShowStory(StoryText.StoryTextInfo[] texts, Action onStoryEnds = null, bool showOverlay = true)
        {
            if (onStoryEnds != null)
                StoryTextPanel.OnStoryEnd += onStoryEnds;

            if (showOverlay)
            {
                Show(() =>
                {
                    ShowStoryPanel(texts);
                });
            }
            else
            {
                ShowStoryPanel(texts);
            }
        }
        /// <summary>
        /// Slides the panel to y = -600, then clears its text and deactivates it. The overlay is
        /// left as it is; Hide removes it. It does nothing if the panel was never created.
        /// </summary>
        public void HideStory()
        {
            if (_storyTweener != null)
                _storyTweener.Kill();

            if (_storyTextPanel != null)
            {
                _storyTweener = _storyTextPanel.RectTransform.DOAnchorPosY(-600, 0.25f).OnComplete(() =>
                {
                    _storyTweener = null;
                    _storyTextPanel.Clear();
                    _storyTextPanel.gameObject.SetActive(false);
                });
            }
        }
        /// <summary>
        /// Restores the rect's saved parent, order and position and forgets it. Indexing throws
        /// KeyNotFoundException for a rect not shown through ShowRectTransform.
        /// </summary>
        public void HideRectTransform(RectTransform component)
        {
            _visibleComponents[component].Return(component);
            _visibleComponents.Remove(component);
        }
        /// <summary>
        /// Always sets the UI layer, whatever layer the canvas had before ShowCanvas.
        /// </summary>
        public void HideCanvas(params Canvas[] canvas)
        {
            for (int i = 0; i < canvas.Length; i++)
            {
                canvas[i].sortingLayerID = _uiLayer;
            }
        }
        /// <summary>
        /// These toggle active state only and never touch sorting layers or the overlay.
        /// </summary>
        public void ShowComponents(params Transform[] components)
        {
            for (int i = 0; i < components.Length; i++)
            {
                components[i].gameObject.SetActive(true);
            }
        }
        public void HideComponents(params Transform[] components)
        {
            for (int i = 0; i < components.Length; i++)
            {
                components[i].gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// With showOverlay false the panel slides in immediately, even if the overlay is hidden.
        /// </summary>
        public void ShowAction(string textKey, bool showOverlay = true)
        {
            if (showOverlay)
            {
                Show(() =>
                {
                    ShowActionPanel(textKey);
                });
            }
            else
            {
                ShowActionPanel(textKey);
            }
        }
        /// <summary>
        /// Slides down to -300 (not back to the -500 start), then deactivates. ShowActionPanel
        /// resets the start position on the next show.
        /// </summary>
        public void HideAction()
        {
            if (_actionTweener != null)
                _actionTweener.Kill();
            if (_actionTextPanel != null)
            {
                _actionTweener = _actionTextPanel.DOAnchorPosY(-300, 0.25f).OnComplete(() =>
                {
                    _actionTweener = null;
                    _actionTextPanel.gameObject.SetActive(false);
                });
            }
        }
        /// <summary>
        /// Fades to 0 over 0.25 s and then deactivates the overlay. A Show before the fade ends
        /// stops it through DOKill.
        /// </summary>
        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _overlay.DOFade(0, 0.25f).OnComplete(() => _overlay.gameObject.SetActive(false));
            }
        }
        /// <summary>
        /// These switch whole canvas GameObjects on or off, unlike ShowCanvas and HideCanvas, which
        /// only change sorting layers.
        /// </summary>
        public void EnableCanvas(Canvas[] canvas)
        {
            for (int i = 0; i < canvas.Length; i++)
            {
                canvas[i].gameObject.SetActive(true);
            }
        }
        public void DisableCanvas(Canvas[] canvas)
        {
            for (int i = 0; i < canvas.Length; i++)
            {
                canvas[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A snapshot of a rect's place in the hierarchy, taken by ShowRectTransform and replayed
        /// by HideRectTransform.
        /// </summary>
        public struct RectTransformOrigin
        {
            private Transform _parent;
            private int _siblingIndex;
            private Vector3 _localPosition;

            public RectTransformOrigin(Transform parent, int siblingIndex, Vector3 localPosition)
            {
                _parent = parent;
                _siblingIndex = siblingIndex;
                _localPosition = localPosition;
            }
            /// <summary>
            /// The order matters. SetParent keeps world position, so the local position is restored
            /// after reparenting to land where it was under the old parent. The sibling index is
            /// set after the parent so it applies among the original siblings.
            /// </summary>
            public void Return(RectTransform component)
            {
                component.SetParent(_parent);
                component.SetSiblingIndex(_siblingIndex);
                component.localPosition = _localPosition;
            }
        }
    }
}
