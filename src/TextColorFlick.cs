/*
 * Sets a Text's color every frame through UpdateManager instead of a tween. Start registers the
 * component and caches the Text, OnUpdate blends the start and end colors by an eased factor of
 * global time, and OnDestroy unregisters it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel
{
    [RequireComponent(typeof(Text))]
    public class TextColorFlick : BetterBehaviour, IUpdatable
    {
        [SerializeField] private Color _startColor;
        [SerializeField] private Color _endColor;
        [SerializeField] private float _duration;
        private Text _text;
        private UpdateNodeInfo _updateNode;

        public Color StartColor { get { return _startColor; } set { _startColor = value; } }
        public Color EndColor { get { return _endColor; } set { _endColor = value; } }
        public float Duration { get { return _duration; } set { _duration = value; } }
        public UpdateNodeInfo UpdateNode { get { return _updateNode; } set { _updateNode = value; } }

        private void Start()
        {
            Singleton<UpdateManager>.Instance.Add(this);
            _text = GetComponent<Text>();
        }

        private void OnDestroy()
        {
            // The HasInstance check skips Remove when no manager instance exists.
            if (UpdateManager.HasInstance) Singleton<UpdateManager>.Instance.Remove(this);
        }

        public void OnUpdate()
        {
            // Uses Time.time rather than time since enable, so instances with equal durations show
            // the same phase.
            float pos = (float) EasingCurves.SineEaseOut(Time.time, 0.5, 0.5, _duration);
            // Each channel is start + (end - start) * pos; start r 1, end r 0.2 and pos 0.5 give r
            // 0.6.
            float r = _startColor.r + (_endColor.r - _startColor.r) * pos;
            float g = _startColor.g + (_endColor.g - _startColor.g) * pos;
            float b = _startColor.b + (_endColor.b - _startColor.b) * pos;
            float alpha = _startColor.a + (_endColor.a - _startColor.a) * pos;
            _text.color = new Color(r, g, b, alpha);
        }


    }
}
