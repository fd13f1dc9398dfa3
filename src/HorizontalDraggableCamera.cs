/*
 * Scrolls an orthographic camera horizontally by touch drag, with a fling that slows down after
 * release, rubber-band resistance past the edges, and a short eased snap back inside the limits. A
 * LateUpdateManager drives the per-frame logic through OnLateUpdate. Input comes from
 * PointerInputController, and a pinch pauses dragging. An optional ZoomCamera on the same object
 * reports zoom changes, and the scroll limits are recomputed from them. Every camera move also
 * shifts a set of parallax transforms by a per-transform multiplier.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace com.RalleVel
{
    [RequireComponent(typeof(Camera))]
    public class HorizontalDraggableCamera : BetterBehaviour, ILateUpdatable
    {
        public const float CAMERA_SCREEN_INPUT_MARGIN_PROP = 0.24f;

        /// <summary>
        /// This margin is subtracted from the half-width when the limits are computed, so the
        /// visible edge can run past the min/max positions by this many units plus one.
        /// </summary>
        [SerializeField]
        private float _cameraScreenMoveMargin = 4f; //IN WORLD UNITS
        [SerializeField]
        private float _minPosition = -5f;
        [SerializeField]
        private float _maxPosition = 5f;
        [SerializeField]
        private float _maxSpeed = 15f;
        [SerializeField]
        private float _translationSpeed = 10f;
        [SerializeField]
        private float _acceleration = 10f;
        /// <summary>
        /// Scales drag deltas and fling speed while the camera is outside the limits, which
        /// produces the rubber-band feel; with 0.3, only 30% of the finger movement is applied.
        /// </summary>
        [SerializeField]
        private float _elasticity = 0.3f;
        [SerializeField]
        private float _autoMoveDuration = 0.02f; //autoMove duration is fixed and equals to 20 ms
        /// <summary>
        /// Each transform listed here moves by the camera's move times its value; 1 moves it with
        /// the camera, 0.5 half as far.
        /// </summary>
        [SerializeField]
        private ParallaxDictionary _parallaxMovement = new ParallaxDictionary();

        private Camera _camera;
        private LateUpdateNodeInfo _lateUpdateNode;
        private float _zoomFactor = 1f;
        /// <summary>
        /// Half the visible width in world units, computed once in Awake from the orthographic size
        /// and the screen aspect ratio.
        /// </summary>
        private float _distanceToCenter;
        /// <summary>
        /// The allowed x range for the camera centre. Drag beyond it is damped, and releases or
        /// flings that end beyond it auto-move back to it.
        /// </summary>
        private float _minLimit;
        private float _maxLimit;
        private bool _movementLocked;
        /// <summary>
        /// Set by LockMovementThisFrame so that OnLateUpdate clears the lock at the end of the next
        /// frame it runs.
        /// </summary>
        private bool _unlockMovementNextFrame;
        /// <summary>
        /// Anchor world point of the current drag. It is set when the touch begins and is shifted
        /// only when an out-of-limits move is damped.
        /// </summary>
        private Vector3 _lastTouchPosition;
        /// <summary>
        /// True while a finger drag is in progress; distinct from _isMovingCamera, which reports
        /// whether Move actually shifted the camera.
        /// </summary>
        private bool _movingCamera;
        private Vector3 _autoMoveStartingPosition;
        private Vector3 _autoMoveDestinyPosition;
        private float _autoMoveTime;
        private bool _isAutoMoving;
        /// <summary>
        /// Direction of the fling, captured at release; deceleration subtracts along it, and a
        /// change in the sign of _speed marks the end of the fling.
        /// </summary>
        private float _speedSign;
        /// <summary>
        /// Camera velocity in world units per second along x, derived from the last drag step's
        /// displacement divided by Time.deltaTime.
        /// </summary>
        private float _speed;
        private bool _isMovingCamera;

        public LateUpdateNodeInfo LateUpdateNode { get { return _lateUpdateNode; } set { _lateUpdateNode = value; } }

        public float MinPosition { get { return _minPosition; } set { _minPosition = value; } }

        public float MaxPosition { get { return _maxPosition; } set { _maxPosition = value; } }

        /// <summary>
        /// Locking also ends any drag in progress, so the next touch after unlocking starts a new
        /// drag with a fresh anchor.
        /// </summary>
        public bool MovementLocked
        {
            get { return _movementLocked; }
            set
            {
                _movementLocked = value;
                if (_movementLocked)
                {
                    _isMovingCamera = false;
                    _movingCamera = false;
                }
            }
        }

        public bool IsMovingCamera { get { return _isMovingCamera; } }

        /// <summary>
        /// HasInstance is checked first so that destruction does not go through Instance when no
        /// manager exists.
        /// </summary>
        void OnDestroy()
        {
            if (LateUpdateManager.HasInstance)
            {
                LateUpdateManager.Instance.Remove(this);
            }
        }

        /// <summary>
        /// Example: orthographic size 5 on a 1920x1080 screen gives a half-width of 8.889; with min
        /// -5, max 5 and margin 4, the limits are -5+8.889-4-1 = -1.111 and 1.111. With a
        /// ZoomCamera the factor is still 1 here, so both formulas give the same limits.
        /// </summary>
        private void Awake()
        {
            _camera = GetComponent<Camera>();
            _distanceToCenter = _camera.orthographicSize * ((float)Screen.width / Screen.height);

            ZoomCamera zoomCam = GetComponent<ZoomCamera>();
            if (zoomCam == null)
            {
                _minLimit = _minPosition + _distanceToCenter - _cameraScreenMoveMargin - 1f;
                _maxLimit = _maxPosition - _distanceToCenter + _cameraScreenMoveMargin + 1f;
            }
            else
            {
                _minLimit = _minPosition + (_distanceToCenter - _cameraScreenMoveMargin) / _zoomFactor - (1f * _zoomFactor);
                _maxLimit = _maxPosition - (_distanceToCenter - _cameraScreenMoveMargin) / _zoomFactor + (1f * _zoomFactor);
                zoomCam.OnZoomChange += Zoom_OnZoomChange;
            }

            Initialize();
        }

        /// <summary>
        /// Called through ZoomCamera.OnZoomChange. It recomputes the limits with the new factor,
        /// keeping the half-width captured in Awake, then pulls the camera back inside if the new
        /// limits exclude its current x.
        /// </summary>
        private void Zoom_OnZoomChange(float zoomFactor)
        {
            // The new factor is stored so the divisor and the elasticity follow the zoom.
            _zoomFactor = zoomFactor;
            _minLimit = _minPosition + (_distanceToCenter - _cameraScreenMoveMargin) / _zoomFactor - (1f * zoomFactor);
            _maxLimit = _maxPosition - (_distanceToCenter - _cameraScreenMoveMargin) / _zoomFactor + (zoomFactor);

            //Si estamos alla donde habia limites anv, movemos la camara para que no se salga de los limites
            float posX = transform.position.x;

            if (transform.position.x > _maxLimit)
            {
                posX = _maxLimit;
            }
            else if (transform.position.x < _minLimit)
            {
                posX = _minLimit;
            }

            MoveTo(new Vector3(posX, 0, transform.position.z));
        }

        /// <summary>
        /// Handles one of three modes per frame: easing an auto-move, following a finger drag, or
        /// coasting on leftover fling speed. Nothing moves while movement is locked or a pinch is
        /// in progress.
        /// </summary>
        public void OnLateUpdate()
        {
            if (!_isAutoMoving)
            {
                if (!_movementLocked)
                {
                    if (!PointerInputController.Instance.IsPinching)
                    {
                        Vector3 touchWorldPosition;
                        if (PointerInputController.Instance.Touched && PointerInputController.Instance.GetTouchWorldPosition(out touchWorldPosition))
                        {
                            // A new drag starts only on a frame where the touch is down and not
                            // being released; this records the anchor without moving.
                            if (!_movingCamera && !PointerInputController.Instance.TouchedUp)
                            {
                                _lastTouchPosition = touchWorldPosition;
                                _movingCamera = true;
                            }
                            else if (_movingCamera && PointerInputController.Instance.TouchedUp)
                            {
                                // Release: the fling speed is capped at _maxSpeed in either
                                // direction. One more step is applied now, and the rest of the
                                // fling continues in the coasting branch on later frames.
                                _speedSign = Mathf.Sign(_speed);

                                if (Mathf.Abs(_speed) > _maxSpeed)
                                {
                                    _speed = _maxSpeed * _speedSign;
                                }

                                if (_speed != 0)    //we want the camera to drag a little bit more
                                {
                                    Vector3 move = new Vector3(_speed * Time.deltaTime, 0, 0);
                                    Move(move);
                                }
                                else if (OutOfTheLimits())
                                {
                                    // AutoMove clamps its target into the limits, so passing the
                                    // current position simply eases the camera back to the nearest
                                    // limit.
                                    AutoMove(transform.position);
                                }

                                _isMovingCamera = false;
                                _movingCamera = false;
                            }
                            else if (_movingCamera)
                            {
                                // Camera move needed to bring the anchored world point back under
                                // the finger; dragging right yields a negative x and moves the
                                // camera left.
                                Vector3 moveVector = _lastTouchPosition - touchWorldPosition;

                                moveVector.y = 0f;
                                moveVector.z = 0f;

                                // Only movement further outward counts as out of limits; dragging
                                // back toward the valid range is applied at full strength.
                                bool outOfLimits = false;
                                if (transform.position.x > _maxLimit)
                                {
                                    outOfLimits = moveVector.x > 0;
                                }
                                else if (transform.position.x < _minLimit)
                                {
                                    outOfLimits = moveVector.x < 0;
                                }

                                if (outOfLimits)
                                {
                                    // Example: a 2-unit step with elasticity 0.3 at zoom factor 1
                                    // becomes 0.6, and the anchor shifts by 0.6-2 = -1.4 so the
                                    // dropped part is not re-applied next frame.
                                    Vector3 oldMove = moveVector;
                                    moveVector *= _elasticity * _zoomFactor;
                                    _speed = moveVector.x / Time.deltaTime;

                                    _lastTouchPosition = _lastTouchPosition + moveVector - oldMove;
                                }
                                else
                                {
                                    _speed = moveVector.x / Time.deltaTime;
                                }

                                Move(moveVector);
                            }
                        }
                        else if (_speed != 0)
                        {
                            // Linear deceleration: with _acceleration 10 and a 0.02 s frame, a
                            // speed of 15 drops to 14.8.
                            _speed -= _acceleration * _speedSign * Time.deltaTime;

                            // The sign flips once deceleration overshoots zero; the fling then
                            // stops, and the camera eases back if it ended outside the limits.
                            if (_speedSign != Mathf.Sign(_speed))
                            {
                                _speed = 0;

                                if (transform.position.x < _minLimit)
                                {
                                    AutoMove(_minLimit);
                                }
                                else if (transform.position.x > _maxLimit)
                                {
                                    AutoMove(_maxLimit);
                                }
                                else
                                {
                                    _isMovingCamera = false;
                                }
                            }
                            else
                            {
                                if (OutOfTheLimits())
                                {
                                    // Applied on every coasting frame spent outside the limits, so
                                    // a fling past the edge dies out quickly.
                                    _speed *= _elasticity / _zoomFactor;
                                }

                                Vector3 move = new Vector3(_speed * Time.deltaTime, 0, 0);
                                Move(move);
                            }
                        }
                    }
                    else
                    {
                        _movingCamera = false;
                    }
                }
            }
            else
            {
                _movingCamera = false;
                // Quadratic ease-out from the start x to the destination x over _autoMoveDuration.
                // Once the time has elapsed, the camera snaps exactly to the destination and the
                // auto-move ends.
                float currentTime = Time.time - _autoMoveTime;
                if (currentTime > _autoMoveDuration)
                {
                    MoveTo(_autoMoveDestinyPosition);
                    _isAutoMoving = false;
                    _isMovingCamera = false;
                }
                else
                {
                    Vector3 moveTo = new Vector3((float)EasingCurves.QuadEaseOut(currentTime, _autoMoveStartingPosition.x, _autoMoveDestinyPosition.x - _autoMoveStartingPosition.x, _autoMoveDuration), transform.position.y, transform.position.z);
                    MoveTo(moveTo);
                }
            }

            // The scheduled unlock runs last, so a lock made with LockMovementThisFrame before
            // this call blocks this frame's drag handling and is then released.
            if (_unlockMovementNextFrame)
            {
                _movementLocked = false;
                _unlockMovementNextFrame = false;
            }
        }

        public void Initialize()
        {
            LateUpdateManager.Instance.Add(this);
        }

        /// <summary>
        /// A lock already set through MovementLocked is left in place, because the unlock is
        /// scheduled only when movement was not already locked or an unlock was already pending.
        /// </summary>
        public void LockMovementThisFrame()
        {
            if (!_movementLocked || _unlockMovementNextFrame)
            {
                _unlockMovementNextFrame = true;
            }
            MovementLocked = true;
        }

        public void AutoMove(float xPosition)
        {
            AutoMove(new Vector3(xPosition, transform.position.y, transform.position.z));
        }

        /// <summary>
        /// The target is clamped into the limits before it is stored, so an auto-move never ends
        /// outside them. Drag input is ignored until the ease finishes.
        /// </summary>
        public void AutoMove(Vector3 position)
        {
            if (position.x > _maxLimit)
            {
                position.x = _maxLimit;
            }
            else if (position.x < _minLimit)
            {
                position.x = _minLimit;
            }

            _isAutoMoving = true;
            _autoMoveStartingPosition = transform.position;
            _autoMoveDestinyPosition = position;
            _autoMoveTime = Time.time;
        }

        /// <summary>
        /// true moves toward the max limit and false toward the min limit, at _translationSpeed
        /// units per second. Drag handling is locked for the frame so touch input does not fight
        /// the translation.
        /// </summary>
        public void Translate(bool direction)
        {
            if (direction)
            {
                if (transform.position.x <= _maxLimit)
                {
                    LockMovementThisFrame();
                    Vector3 move = new Vector3(_translationSpeed * Time.deltaTime, 0f, 0f);
                    Move(move);
                }
            }
            else
            {
                if (transform.position.x >= _minLimit)
                {
                    LockMovementThisFrame();
                    Vector3 move = new Vector3(-_translationSpeed * Time.deltaTime, 0f, 0f);
                    Move(move);
                }
            }
        }

        public void MoveTo(Vector3 position)
        {
            Move(position - transform.position);
        }

        /// <summary>
        /// Any y or z component is logged and discarded, so only horizontal motion is applied.
        /// </summary>
        public void Move(Vector3 move)
        {
            if (move.y != 0 || move.z != 0)
            {
                Debug.LogWarning("[CameraController] You are trying to move camera y position!!!");
                move.y = 0;
                move.z = 0;
            }

            // Moves of 0.05 units or less are ignored entirely and do not set _isMovingCamera, so
            // very slow drags or coasting steps below this size have no effect.
            if (Mathf.Abs(move.x) > 0.05f)
            {
                _isMovingCamera = true;

                transform.position += move;
                foreach (KeyValuePair<Transform, float> parallax in _parallaxMovement)
                {
                    parallax.Key.position += move * parallax.Value;
                }
            }
        }

        private bool OutOfTheMinLimit()
        {
            return transform.position.x < _minLimit;
        }

        private bool OutOfTheRightLimit()
        {
            return transform.position.x > _maxLimit;
        }

        private bool OutOfTheLimits()
        {
            return OutOfTheMinLimit() || OutOfTheRightLimit();
        }
    }

    /// <summary>
    /// Non-generic subclasses marked [Serializable], so the parallax map can be declared as a
    /// serialized field and edited in the inspector.
    /// </summary>
    [Serializable]
    public class ParallaxDictionary : SerializableDictionary<Transform, float, ParallaxMovement>
    {
    }

    [Serializable]
    public class ParallaxMovement : SerializableKeyValuePair<Transform, float>
    {
    }
}
