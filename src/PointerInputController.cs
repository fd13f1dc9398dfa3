/*
 * Turns touch input into per-frame state: press, release, drag, whether the finger is over
 * configured UI layers, which 2D collider is under it, clicks and pinch distance change. Every
 * state property first calls UpdateInput, which recomputes everything at most once per frame, so
 * values read in one frame agree. A click needs a press and a release on the same collider without
 * dragging. The IsTouched, IsClicked, IsTouchedDown and IsTouchedUp helpers filter this state by
 * tag or transform, and unless ignoreCanvas is set they reject touches over UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;


    namespace com.RalleVel
    {
        public partial class PointerInputController : Singleton<PointerInputController>
        {
            /// <summary>
            /// Physics layers that the 2D raycast can hit when choosing _touch.
            /// </summary>
            [SerializeField] private LayerMask _touchableLayerMasks;
            /// <summary>
            /// UI layers that count as touching UI; a hit on any of them sets _touchingUI.
            /// </summary>
            [SerializeField] private LayerMask _touchableUiLayerMasks;

            /// <summary>
            /// Seconds after the press before movement can count as a drag.
            /// </summary>
            [SerializeField] private float _dragThresholdTime = 0.1f;

            /// <summary>
            /// Screen distance the finger must move from the press position to count as a drag.
            /// </summary>
            [SerializeField] private float _dragThresholdSize = 12f;

            [SerializeField] private Camera _camera;

            /// <summary>
            /// Frame of the last full UpdateInput pass; repeat calls in the same frame return at
            /// once.
            /// </summary>
            private int _lastRaycastFrame;

            private bool _touchedDown;
            private bool _touchedUp;

            /// <summary>
            /// Records whether the last single-touch frame was a release. It starts true so extra
            /// fingers with no single-touch press before them don't produce a release.
            /// </summary>
            private bool _wasTouchedUp = true;

            private bool _clicked;
            private bool _dragging;

            private bool _touchingUI;

            private Vector3 _touchDownPosition; 
            
            /// <summary>
            /// Collider transform pressed on the down frame; cleared when the finger moves to
            /// another target, leaves all colliders or releases.
            /// </summary>
            private Transform _touchDown;
            private Transform _touch;

            /// <summary>
            /// UI state at press time, used by IsClicked so a press that began over UI doesn't
            /// click.
            /// </summary>
            private bool _touchDownTouchingUI;

            private bool _pinching;

            /// <summary>
            /// Finger distance on the previous pinch frame.
            /// </summary>
            private float _lastPinchMagnitude;
            /// <summary>
            /// Change in finger distance since the previous frame, positive when the fingers close;
            /// zero on every frame without a pinch update.
            /// </summary>
            private float _pinchValue;

            /// <summary>
            /// Time after which movement may count as a drag, set on each press.
            /// </summary>
            private float _dragTime;

            public PointerInputController() : base()
            {
            }

            protected override void Awake()
            {
                base.Awake();
            }

            public bool Touched
            {
                get
                {
                    UpdateInput();
                    // True while exactly one finger is down, or on the frame the single touch is
                    // released, including the release produced when a second finger arrives.
                    return (Input.touchCount == 1 || _touchedUp);
                }
            }

            public bool TouchedDown
            {
                get
                {
                    UpdateInput();
                    return (_touchedDown);
                }
            }

            public bool TouchedUp
            {
                get
                {
                    UpdateInput();
                    return (_touchedUp);
                }
            }

            public bool IsDragging
            {
                get
                {
                    UpdateInput();
                    return _dragging;
                }
            }

            public bool IsTouchingUI
            {
                get
                {
                    UpdateInput();
                    return _touchingUI;
                }
            }

            /// <summary>
            /// Unlike the other properties this reads Input directly without updating state, and
            /// gives positive infinity on both axes when no finger is down.
            /// </summary>
            public Vector2 TouchPosition =>
                Input.touchCount > 0 ? Input.touches[0].position : new Vector2(float.PositiveInfinity, float.PositiveInfinity);

            public Transform Touch
            {
                get
                {
                    UpdateInput();
                    return (_touch);
                }
            }

            public bool IsPinching
            {
                get
                {
                    UpdateInput();

                    return _pinching;
                }
            }

            public float PinchValue
            {
                get
                {
                    UpdateInput();
                    
                    return _pinchValue;
                }
            }

            public void UpdateInput()
            {
                // Runs once per frame no matter how many properties are read.
                if (_lastRaycastFrame != Time.frameCount)
                {
                    // _dragging is cleared just below, but the multi-finger release branch needs
                    // last frame's value.
                    bool wasDragging = _dragging;
                    _clicked = false;
                    _touchedDown = false;
                    _touchedUp = false;
                    _dragging = false;
                    _touchingUI = false;

                    _pinchValue = 0f;

                    // The full tap and drag tracking applies only while exactly one finger is
                    // down.
                    if (Input.touchCount == 1)
                    {
                        Vector2 pos = Input.touches[0].position;

                        _touchedDown = Input.touches[0].phase == TouchPhase.Began;
                        _touchedUp = Input.touches[0].phase == TouchPhase.Ended;
                        // Remembers whether this frame ended the single touch, so a second finger
                        // arriving later knows whether a release is still owed.
                        _wasTouchedUp = _touchedUp;
                        
                        PointerEventData pe = new PointerEventData(EventSystem.current);
                        pe.position = pos;

                        List<RaycastResult> hits = new List<RaycastResult>();

                        // UI raycast through the current EventSystem; the first result on a masked
                        // UI layer sets _touchingUI.
                        EventSystem.current.RaycastAll(pe, hits);

                        for (int i = 0; i < hits.Count; i++)
                        {
                            // A layer is in the mask when setting its bit leaves the mask
                            // unchanged; mask 0b100 with layer 2 stays 0b100.
                            if (_touchableUiLayerMasks == (_touchableUiLayerMasks | (1 << hits[i].gameObject.layer)))
                            {
                                _touchingUI = true;
                                break;
                            }
                        }

                        // On the press frame the timer and position are set. Later frames count as
                        // dragging only once the time has passed and the finger has moved far
                        // enough. With 0.1 s and 12 px, a 15 px move at 0.05 s is not a drag, but
                        // at 0.12 s it is. Dragging is re-evaluated every frame, so moving back
                        // within range clears it.
                        if (_touchedDown)
                        {
                            _dragTime = Time.time + _dragThresholdTime;
                            _touchDownPosition = pos;
                        }
                        else if (Time.time >= _dragTime && Vector2.Distance(_touchDownPosition, pos) >= _dragThresholdSize)
                        {
                            _dragging = true;
                        }

                        Vector3 worldPos = _camera.ScreenToWorldPoint(pos);
                        // A 2D raycast from the touch's world point against the touchable layers
                        // chooses _touch.
                        RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector3.forward, Mathf.Infinity, _touchableLayerMasks);

                        if (hit.collider != null)
                        {
                            _touch = hit.collider.transform;
                            // The down target and UI state are remembered so the release can be
                            // compared with them.
                            if (_touchedDown)
                            {
                                _touchDown = _touch;
                                _touchDownTouchingUI = _touchingUI;
                            }
                            else if (_touchedUp && ReferenceEquals(_touch, _touchDown) && !_dragging)
                            {
                                _clicked = true;
                                _touchDown = null;
                            }
                            else if (!ReferenceEquals(_touch, _touchDown))
                            {
                                _touchDown = null;
                                _touchDownTouchingUI = false;
                            }
                        }
                        else
                        {
                            // With no collider under the finger, any pending press is dropped.
                            _touch = null;
                            _touchDown = null;
                            _touchDownTouchingUI = false;
                        }
                    }
                    else if (!_wasTouchedUp && Input.touchCount > 1)
                    {
                        _touchedUp = true;
                        if (_touch != null)
                        {
                            Vector3 worldPos = _camera.ScreenToWorldPoint(Input.touches[0].position);
                            RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector3.forward, Mathf.Infinity, _touchableLayerMasks);

                            if (hit.collider != null)
                            {
                                _touch = hit.collider.transform;

                                if (ReferenceEquals(_touch , _touchDown) && !wasDragging)
                                {
                                    _clicked = true;
                                }
                            }
                            else
                            {
                                _touch = null;
                            }
                        }


                        // Setting this makes the release happen only once while several fingers
                        // stay down.
                        _wasTouchedUp = true;
                        _touchDown = null;
                        // The press-time UI flag is kept on a click frame so IsClicked can still
                        // apply its UI filter.
                        if (!_clicked) _touchDownTouchingUI = false;
                    }
                    else
                    {
                        // No finger, or several fingers after the release was reported: all
                        // targets are cleared.
                        _touch = null;
                        _touchDown = null;
                        _touchDownTouchingUI = false;
                    }


                    // The first two-finger frame only records the distance; later frames report
                    // the change. Example: 200 px then 180 px gives PinchValue 20. Any other
                    // finger count ends the pinch.
                    if (Input.touchCount == 2)
                    {
                        if (!_pinching)
                        {
                            _lastPinchMagnitude = (Input.touches[1].position - Input.touches[0].position).magnitude;
                            _pinching = true;
                        }
                        else
                        {
                            float magnitude = (Input.touches[1].position - Input.touches[0].position).magnitude;
                            _pinchValue = _lastPinchMagnitude - magnitude;
                            _lastPinchMagnitude = magnitude;
                        }
                    }
                    else if (_pinching)
                    {
                        _pinching = false;
                    }

                    _lastRaycastFrame = Time.frameCount;
                }
            }

            public bool GetTouchWorldPosition(out Vector3 position)
            {
                if (GetTouchScreenPosition(out position))
                {
                    // Converted only when GetTouchScreenPosition reports a position; otherwise
                    // false is returned without conversion.
                    position = _camera.ScreenToWorldPoint(position);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Check if the Tag provided was touched this frame
            /// </summary>
            /// <param name="tag"></param>
            /// <returns></returns>
            /// 
            public bool IsTouched(string tag, bool ignoreCanvas = false)
            {
                // Reading Touch runs the per-frame update before the private fields are read;
                // ignoreCanvas accepts touches over UI.
                return (Touch != null && tag == _touch.tag && (ignoreCanvas || !_touchingUI));
            }

            /// <summary>
            /// Check if the GameObject provided was touched this frame
            /// </summary>
            /// <param name="tag"></param>
            /// <returns></returns>
            public bool IsTouched(Transform target, bool ignoreCanvas = false)
            {
                return (Touch != null && target == _touch && (ignoreCanvas || !_touchingUI));
            }

            /// <summary>
            /// Check if the Tag provided was Clicked this frame (touched and untouched on the same position, no Drag Detection yet)
            /// </summary>
            /// <param name="tag"></param>
            /// <returns></returns>
            public bool IsClicked(string tag, bool ignoreCanvas = false)
            {
                // A click also needs the press not to have begun over UI, unless ignoreCanvas is
                // set.
                return IsTouched(tag, ignoreCanvas) && (ignoreCanvas || !_touchDownTouchingUI) && _clicked;
            }

            public bool IsClicked(Transform target, bool ignoreCanvas = false)
            {
                return IsTouched(target, ignoreCanvas) && (ignoreCanvas || !_touchDownTouchingUI) && _clicked;
            }

            /// <summary>
            /// Check if the Tag provided was touched down this frame
            /// </summary>
            /// <param name="tag"></param>
            /// <returns></returns>
            public bool IsTouchedDown(string tag, bool ignoreCanvas = false)
            {
                // True only on the press frame while the tag's collider is under the finger.
                return (IsTouched(tag, ignoreCanvas) && _touchedDown);
            }
            
            public bool IsTouchedDown(Transform target, bool ignoreCanvas = false)
            {
                return (IsTouched(target, ignoreCanvas) && _touchedDown);
            }

            /// <summary>
            /// Check if the Tag provided was touched up this frame
            /// </summary>
            /// <param name="tag"></param>
            /// <returns></returns>
            public bool IsTouchedUp(string tag, bool ignoreCanvas = false)
            {
                // True on the release frame, including the release produced when a second finger
                // arrives.
                return (IsTouched(tag, ignoreCanvas) && _touchedUp);
            }

            public bool IsTouchedUp(Transform target, bool ignoreCanvas = false)
            {
                return (IsTouched(target, ignoreCanvas) && _touchedUp);
            }
        }
    }
