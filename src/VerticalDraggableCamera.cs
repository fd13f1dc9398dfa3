/*
 * Scrolls an orthographic camera vertically by touch drag, fling and eased auto-move, like the
 * horizontal version, but with two pairs of limits: soft limits where elastic resistance and
 * snap-back start, and rigid limits that Move never crosses. Init must be called to compute the
 * limits, subscribe to an optional ZoomCamera and register with the LateUpdateManager that drives
 * OnLateUpdate. Moves shift the parallax transforms along y. Tilting the device along x also
 * shifts the parallax transforms sideways, independently of camera movement. Subscribers hear
 * about each Move through OnCameraMove and about each completed auto-move through OnAutoMoveEnd.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace com.RalleVel
{
    [RequireComponent(typeof(Camera))]
    public class VerticalDraggableCamera : BetterBehaviour, ILateUpdatable
    {
        public event Action OnAutoMoveEnd;
        public event Action OnCameraMove;
        
        /// <summary>
        /// Unlike the horizontal camera, this margin is added to the half-height, so it pulls the
        /// soft limits further inward from the min/max positions.
        /// </summary>
        [SerializeField]
        private float _cameraScreenMoveMargin; //IN WORLD UNITS
        /// <summary>
        /// Extra distance past each soft limit that drag and fling may reach before Move clamps to
        /// the rigid limit.
        /// </summary>
        [SerializeField]
        private float _cameraScreenSoftLimitLength;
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
        [SerializeField]
        private float _elasticity = 0.3f;
        [SerializeField]
        private float _autoMoveDuration = 0.02f;
        [SerializeField]
        private bool _enableDrag = true;

        [SerializeField]
        private ParallaxDictionary _parallaxMovement = new ParallaxDictionary();
        /// <summary>
        /// World units of sideways parallax shift per unit of tilt change; 0 switches the
        /// accelerometer handling off.
        /// </summary>
        [SerializeField]
        private float _accelerometerMultiplier;
        /// <summary>
        /// Tilt readings are clamped to plus or minus this value before they are compared.
        /// </summary>
        [SerializeField]
        private float _accelerometerLimit = 0.3f;
        /// <summary>
        /// The parallax shifts only when the clamped tilt has changed by more than this since the
        /// last applied reading.
        /// </summary>
        [SerializeField]
        private float _accelerometerThreshold = 0.1f;

        private Camera _camera;
        private LateUpdateNodeInfo _lateUpdateNode;
        private float _zoomFactor = 1f;
        private float _distanceToCenter;
        /// <summary>
        /// Example: orthographic size 5, margin 1 and positions -20/20 give soft limits -14/14;
        /// with a soft length of 2, the rigid limits are -16/16.
        /// </summary>
        private float _minSoftLimit;
        private float _maxSoftLimit;
        private float _minRigidLimit;
        private float _maxRigidLimit;
        private bool _movementLocked;
        private bool _unlockMovementNextFrame;
        private Vector3 _lastTouchPosition;
        private bool _movingCamera;
        private Vector3 _autoMoveStartingPosition;
        private Vector3 _autoMoveDestinyPosition;
        private float _autoMoveTime;
        private bool _isAutoMoving;
        private float _speedSign;
        private float _speed;
        private bool _isMovingCamera;

        private float _lastAccelerometerPosition;

        public LateUpdateNodeInfo LateUpdateNode { get { return _lateUpdateNode; } set { _lateUpdateNode = value; } }

        public float MinPosition { get { return _minPosition; } set { _minPosition = value; } }

        public float MaxPosition { get { return _maxPosition; } set { _maxPosition = value; } }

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

        public bool IsAutoMoving { get { return _isAutoMoving; } }

        /// <summary>
        /// Disabling ends the current drag but not a fling in progress, which keeps coasting
        /// because the coasting branch does not depend on this flag.
        /// </summary>
        public bool EnableDrag
        {
            get { return _enableDrag; }

            set
            {
                _enableDrag = value;
                if (!_enableDrag)
                {
                    _movingCamera = false;
                }
            }
        }

        /// <summary>
        /// Fetched lazily, so the camera is available even if Init has not run yet.
        /// </summary>
        public Camera Camera
        {
            get
            {
                if(_camera == null)
                {
                    _camera = GetComponent<Camera>();
                }

                return _camera;
            }
        }

        void OnDestroy()
        {
            if(LateUpdateManager.HasInstance)
            {
                LateUpdateManager.Instance.Remove(this);
            }
        }

        /// <summary>
        /// Soft limits are recomputed from the new factor and the half-height captured in Init, and
        /// the rigid limits follow them. The camera is then moved back inside the soft limits if
        /// needed.
        /// </summary>
        private void Zoom_OnZoomChange(float zoomFactor)
        {
            _zoomFactor = zoomFactor;

            _minSoftLimit = _minPosition + (_distanceToCenter + _cameraScreenMoveMargin) / _zoomFactor - (1f * zoomFactor);
            _maxSoftLimit = _maxPosition - (_distanceToCenter + _cameraScreenMoveMargin) / _zoomFactor + (1f * zoomFactor);

            _minRigidLimit = _minSoftLimit - _cameraScreenSoftLimitLength;
            _maxRigidLimit = _maxSoftLimit + _cameraScreenSoftLimitLength;

            float posY = Transform.position.y;

            if (Transform.position.y > _maxSoftLimit)
            {
                posY = _maxSoftLimit;
            }
            else if (Transform.position.y < _minSoftLimit)
            {
                posY = _minSoftLimit;
            }

            MoveTo(new Vector3(Transform.position.x, posY, Transform.position.z));
        }

        /// <summary>
        /// Same three-mode flow as the horizontal camera (auto-move, drag, coasting), but along y.
        /// Accelerometer parallax is handled afterwards on every frame, even while locked or
        /// auto-moving.
        /// </summary>
        public void OnLateUpdate()
        {
            if (!_isAutoMoving)
            {
                if (!_movementLocked)
                {
                    // With drag disabled, a pinch does not block this branch, so a fling can keep
                    // coasting during a pinch.
                    if (!_enableDrag || !PointerInputController.Instance.IsPinching)
                    {
                        Vector3 touchWorldPosition;
                        if (_enableDrag && PointerInputController.Instance.Touched && PointerInputController.Instance.GetTouchWorldPosition(out touchWorldPosition))
                        {
                            if (!_movingCamera && !PointerInputController.Instance.TouchedUp)
                            {
                                _lastTouchPosition = touchWorldPosition;
                                _movingCamera = true;
                            }
                            else if (_movingCamera && PointerInputController.Instance.TouchedUp)
                            {
                                _speedSign = Mathf.Sign(_speed);

                                if (Mathf.Abs(_speed) > _maxSpeed)
                                {
                                    _speed = _maxSpeed * _speedSign;
                                }

                                if (_speed != 0) //we want the camera to drag a little bit more
                                {
                                    Vector3 move = new Vector3(0, _speed * Time.deltaTime, 0);
                                    Move(move);
                                }
                                else if (OutOfTheLimits())
                                {
                                    AutoMove(Transform.position);
                                }

                                _isMovingCamera = false;
                                _movingCamera = false;
                            }
                            else if (_movingCamera)
                            {
                                // The displacement from the anchored point to the current touch
                                // point, reduced to y; the rigid clamp in Move still caps how far
                                // past the soft limits it can go.
                                Vector3 moveVector = _lastTouchPosition - touchWorldPosition;
                                
                                moveVector.x = 0f;
                                moveVector.z = 0f;
                                
                                bool outOfLimits = false;
                                if (Transform.position.y > _maxSoftLimit)
                                {
                                    outOfLimits = moveVector.y > 0f;
                                }
                                else if (Transform.position.y < _minSoftLimit)
                                {
                                    outOfLimits = moveVector.y < 0f;
                                }

                                if (outOfLimits)
                                {
                                    Vector3 oldMove = moveVector;
                                    moveVector *= _elasticity * _zoomFactor;
                                    _speed = moveVector.y / Time.deltaTime;

                                    _lastTouchPosition = _lastTouchPosition + moveVector - oldMove;
                                }
                                else
                                {
                                    _speed = moveVector.y / Time.deltaTime;
                                }

                                Move(moveVector);
                            }
                        }
                        else if (_speed != 0f)
                        {
                            // Example: with _acceleration 10 and a 0.02 s frame, a speed of 15
                            // drops to 14.8.
                            _speed -= _acceleration * _speedSign * Time.deltaTime;

                            if (_speedSign != Mathf.Sign(_speed))
                            {
                                _speed = 0;

                                if (Transform.position.y < _minSoftLimit)
                                {
                                    // The fixed 0.02 s duration also overwrites _autoMoveDuration
                                    // through AutoMove.
                                    AutoMove(_minSoftLimit, 0.02f);
                                }
                                else if (Transform.position.y > _maxSoftLimit)
                                {
                                    AutoMove(_maxSoftLimit, 0.02f);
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
                                    _speed *= _elasticity / _zoomFactor;
                                }

                                Vector3 move = new Vector3(0, _speed * Time.deltaTime, 0);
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
                float currentTime = Time.time - _autoMoveTime;
                if (currentTime > _autoMoveDuration)
                {
                    MoveTo(_autoMoveDestinyPosition);
                    _isAutoMoving = false;
                    _isMovingCamera = false;

                    // Raised only after the final snap, when a timed auto-move completes; it is
                    // not raised for any other stop.
                    if(OnAutoMoveEnd != null)
                    {
                        OnAutoMoveEnd();
                    }
                }
                else
                {
                    Vector3 moveTo = new Vector3(Transform.position.x, (float)EasingCurves.QuadEaseOut(currentTime, _autoMoveStartingPosition.y, _autoMoveDestinyPosition.y - _autoMoveStartingPosition.y, _autoMoveDuration), Transform.position.z);
                    MoveTo(moveTo);
                }
            }

            if (_unlockMovementNextFrame)
            {
                _movementLocked = false;
                _unlockMovementNextFrame = false;
            }

            // Example: limit 0.3, threshold 0.1, last reading 0 and a new reading of 0.5 give a
            // clamped 0.3 and a difference of 0.3, so each layer shifts by 0.3 times the
            // multiplier times its value. Smaller changes are skipped without updating the stored
            // reading, so slow drift adds up until it crosses the threshold.
            if (_accelerometerMultiplier != 0)
            {
                float currentAccelerometerPos = Mathf.Clamp(Input.acceleration.x, -_accelerometerLimit, _accelerometerLimit);
                float accelerometerDifference = currentAccelerometerPos - _lastAccelerometerPosition;
                if (Mathf.Abs(accelerometerDifference) > _accelerometerThreshold)
                {
                    _lastAccelerometerPosition = currentAccelerometerPos;
                    Vector3 parallaxMove = new Vector3(accelerometerDifference * _accelerometerMultiplier, 0f, 0f);
                    foreach (KeyValuePair<Transform, float> parallax in _parallaxMovement)
                    {
                        parallax.Key.position += parallaxMove * parallax.Value;
                    }
                }                
            }
        }

        /// <summary>
        /// Must be called before the camera can work: until then the limits stay at zero and
        /// OnLateUpdate never runs. The zoom factor is 1 at this point, so both branches give the
        /// same soft limits.
        /// </summary>
        public void Init()
        {
            _distanceToCenter = Camera.orthographicSize;

            ZoomCamera zoomCam = GetComponent<ZoomCamera>();
            if (zoomCam == null)
            {
                _minSoftLimit = _minPosition + (_distanceToCenter + _cameraScreenMoveMargin);
                _maxSoftLimit = _maxPosition - (_distanceToCenter + _cameraScreenMoveMargin);
            }
            else
            {
                _minSoftLimit = _minPosition + (_distanceToCenter + _cameraScreenMoveMargin) / _zoomFactor;
                _maxSoftLimit = _maxPosition - (_distanceToCenter + _cameraScreenMoveMargin) / _zoomFactor;

                zoomCam.OnZoomChange += Zoom_OnZoomChange;
            }

            _minRigidLimit = _minSoftLimit - _cameraScreenSoftLimitLength;
            _maxRigidLimit = _maxSoftLimit + _cameraScreenSoftLimitLength;

            // Starts the tilt baseline at the current reading, so the first frame does not shift
            // the parallax by the device's resting tilt.
            _lastAccelerometerPosition = Input.acceleration.x;

            LateUpdateManager.Instance.Add(this);
        }

        public void LockMovementThisFrame()
        {
            if (!_movementLocked || _unlockMovementNextFrame)
            {
                _unlockMovementNextFrame = true;
            }
            MovementLocked = true;
        }

        public void AutoMove(float yPosition, float duration = 0.02f)
        {
            AutoMove(new Vector3(Transform.position.x, yPosition, Transform.position.z), duration);
        }

        /// <summary>
        /// The target is clamped to the soft limits, and the given duration replaces the serialized
        /// _autoMoveDuration for this and later auto-moves that use it.
        /// </summary>
        public void AutoMove(Vector3 position, float duration = 0.02f)
        {
            if (position.y > _maxSoftLimit)
            {
                position.y = _maxSoftLimit;
            }
            else if (position.y < _minSoftLimit)
            {
                position.y = _minSoftLimit;
            }

            _isAutoMoving = true;
            _autoMoveStartingPosition = Transform.position;
            _autoMoveDestinyPosition = position;
            _autoMoveDuration = duration;
            _autoMoveTime = Time.time;
        }

        /// <summary>
        /// true moves up and false moves down at _translationSpeed units per second, only while
        /// within the soft limit on that side. Drag handling is locked for the frame.
        /// </summary>
        public void Translate(bool direction)
        {
            if (direction)
            {
                if (Transform.position.y <= _maxSoftLimit)
                {
                    LockMovementThisFrame();
                    Vector3 move = new Vector3(0f, _translationSpeed * Time.deltaTime, 0f);
                    Move(move);
                }
            }
            else
            {
                if (Transform.position.y >= _minSoftLimit)
                {
                    LockMovementThisFrame();
                    Vector3 move = new Vector3(0f, -_translationSpeed * Time.deltaTime, 0f);
                    Move(move);
                }
            }
        }

        public void MoveTo(Vector3 position)
        {
            Move(position - Transform.position);
        }

        /// <summary>
        /// Unlike the horizontal camera, there is no minimum step size. Every call marks the camera
        /// as moving and raises OnCameraMove, even when the resulting move is zero.
        /// </summary>
        public void Move(Vector3 move)
        {
            if(move.x != 0 || move.z != 0)
            {
                Debug.LogWarning("[CameraController] You are trying to move camera x or z position!!!");
                move.x = 0;
                move.z = 0;
            }

            // Trims the step so the camera stops exactly on a rigid limit: at y 15.5 with a rigid
            // max of 16, a move of 1 becomes 0.5.
            if(Transform.position.y + move.y > _maxRigidLimit)
            {
                move.y = _maxRigidLimit - Transform.position.y;
            }
            else if(Transform.position.y + move.y < _minRigidLimit)
            {
                move.y = _minRigidLimit - Transform.position.y;
            }

            _isMovingCamera = true;

            Transform.position += move;
            foreach (KeyValuePair<Transform, float> parallax in _parallaxMovement)
            {
                parallax.Key.position += move * parallax.Value;
            }

            if(OnCameraMove != null)
            {
                OnCameraMove();
            }
        }

        /// <summary>
        /// Registers a transform whose y follows camera moves scaled by speedMultiplier, and which
        /// also takes part in the accelerometer shift.
        /// </summary>
        public void AddToParallax(Transform component, float speedMultiplier)
        {
            _parallaxMovement.Add(component, speedMultiplier);
        }

        private bool OutOfTheMinLimit()
        {
            return Transform.position.y < _minSoftLimit;
        }

        private bool OutOfTheRightLimit()
        {
            return Transform.position.y > _maxSoftLimit;
        }

        private bool OutOfTheLimits()
        {
            return OutOfTheMinLimit() || OutOfTheRightLimit();
        }
    }
}
