using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Colours for one look of a card panel (normal, not yet owned, ready to upgrade).
    /// </summary>
    [CreateAssetMenu(menuName = "[Death Tycoon] Cards/Style Preset")]
    public class StylePreset : ScriptableObject
    {
        [SerializeField]
        private Color _baseTextColor = Color.white;
        [SerializeField]
        private Color _innerPanelColor = Color.white;
        [SerializeField]
        private Color _baseColor = Color.white;
        [SerializeField]
        private Color _strokeColor = Color.white;

        public Color BaseTextColor => _baseTextColor;
        public Color InnerPanelColor => _innerPanelColor;
        public Color BaseColor => _baseColor;
        public Color StrokeColor => _strokeColor;
    }
}
