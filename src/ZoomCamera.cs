/*
 * Zooms an orthographic camera by pinch input, or by an eased auto-zoom to a target size, clamping
 * the orthographic size between MinZoom and MaxZoom. Each size change is turned into a zoom
 * factor, MinZoom divided by the current size, and broadcast through OnZoomChange; the draggable
 * cameras use this event to rescale their scroll limits. The per-frame work runs through
 * OnLateUpdate once Awake has registered the component with the LateUpdateManager.
 */
using UnityEngine;
using System;

namespace com.RalleVel
{
    [RequireComponent(typeof(Camera))]
    public class ZoomCamera : BetterBehaviour, ILateUpdatable
    {
        [SerializeField]
        private float _autoZoomDuration = 0.3f;
        /// <summary>
        /// Converts the pinch value into a change in orthographic size: a pinch value of 50 changes
        /// the size by 0.5.
        /// </summary>
        [SerializeField]
        private float _pinchToZoomFactor = 0.01f;
        [SerializeField]
        private float _minZoom = 4f;
        [SerializeField]
        private float _maxZoom = 10f;

        private Camera _camera;
        private LateUpdateNodeInfo _lateUpdateNode;
        /// <summary>
        /// MinZoom divided by the orthographic size: 1 at the smallest size, falling to 4/10 = 0.4
        /// at the largest with the defaults.
        /// </summary>
        private float _zoomFactor = 1f;
        private float _distanceToCenter;
        private bool _zoomLocked;
        private bool _unlockZoomNextFrame;
        private float _autoZoomStartingValue;
        private float _autoZoomDestinyValue;
        private float _autoZoomTime;
        private bool _isAutoZoom;

        public LateUpdateNodeInfo LateUpdateNode { get { return _lateUpdateNode; } set { _lateUpdateNode = value; } }

        public bool ZoomLocked { get { return _zoomLocked; } set { _zoomLocked = value; } }

        public float MinZoom { get { return _minZoom; } set { _minZoom = value; } }

        public float MaxZoom { get { return _maxZoom; } set { _maxZoom = value; } }

        public event Action<float> OnZoomChange;

        void OnDestroy()
        {
            if(LateUpdateManager.HasInstance)
            {
                LateUpdateManager.Instance.Remove(this);
            }
        }

        private void Awake()
        {
            _camera = GetComponent<Camera>();

            Initialize();
        }

        /// <summary>
        /// Pinch input is ignored while an auto-zoom is easing or zoom is locked. The scheduled
        /// unlock runs last, so a lock made with LockZoomThisFrame covers exactly one update.
        /// </summary>
        public void OnLateUpdate()
        {
            if (!_isAutoZoom)
            {
                if (!_zoomLocked)
                {
                    if(PointerInputController.Instance.IsPinching)
                    {
                        Zoom(PointerInputController.Instance.PinchValue * _pinchToZoomFactor);
                    }
                }
            }
            else
            {
                float currentTime = Time.time - _autoZoomTime;
                if (currentTime > _autoZoomDuration)
                {
                    SetZoom(_autoZoomDestinyValue);
                    _isAutoZoom = false;
                }
                else
                {
                    SetZoom((float)EasingCurves.QuadEaseOut(currentTime, _autoZoomStartingValue, _autoZoomDestinyValue - _autoZoomStartingValue, _autoZoomDuration));
                }
            }

            if (_unlockZoomNextFrame)
            {
                _zoomLocked = false;
                _unlockZoomNextFrame = false;
            }
        }

        public void Initialize()
        {
            LateUpdateManager.Instance.Add(this);
        }

        /// <summary>
        /// A lock already set through ZoomLocked stays in place, because the unlock is scheduled
        /// only when zoom was not already locked or an unlock was already pending.
        /// </summary>
        public void LockZoomThisFrame()
        {
            if (!_zoomLocked || _unlockZoomNextFrame)
            {
                _unlockZoomNextFrame = true;
            }
            ZoomLocked = true;
        }

        /// <summary>
        /// The easing starts from the current orthographic size and targets the clamped value over
        /// _autoZoomDuration, using a quadratic ease-out, with a final exact SetZoom once the time
        /// is up.
        /// </summary>
        public void AutoZoom(float value)
        {
            _autoZoomStartingValue = _camera.orthographicSize;
            _autoZoomDestinyValue = Mathf.Clamp(value, _minZoom, _maxZoom);

            _isAutoZoom = true;
            _autoZoomTime = Time.time;
        }

        public void Zoom(float value)
        {
            SetZoom(_camera.orthographicSize + value);
        }

        /// <summary>
        /// Every call raises OnZoomChange, even when clamping leaves the size unchanged.
        /// </summary>
        public void SetZoom(float value)
        {
            _camera.orthographicSize = Mathf.Clamp(value, _minZoom, _maxZoom);
            _zoomFactor = _minZoom / _camera.orthographicSize;

            if (OnZoomChange != null)
            {
                OnZoomChange(_zoomFactor);
            }
        }
    }
}
