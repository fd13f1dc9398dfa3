/*
 * Plays an upward arrow animation whenever the generators module reports a change to either the
 * global level power multipliers or the rate multipliers. Start subscribes one handler to both
 * events, OnDestroy removes it, and the multiplier value the events pass is ignored.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
    public class GlobalLevelMultiplierEffect : BetterBehaviour
    {
        #region Variables

#pragma warning disable 0649
#pragma warning disable CS0414

        [SerializeField][BoxGroup("Modules Dependencies")] private GeneratorsModule _generatorsModule;

        [SerializeField][BoxGroup("UI")] private Image _arrowImage;

#pragma warning restore CS0414
#pragma warning restore 0649

        #endregion

        #region Events & Callbacks

        private void OnDestroy()
        {
            // The null guard covers a serialized reference that was never assigned.
            if (_generatorsModule != null)
            {
                _generatorsModule.Progression.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalLevelMultipliersChange;
                _generatorsModule.Progression.OnGlobalLevelRateMultipliersChange -= GeneratorsProgression_OnGlobalLevelMultipliersChange;
            }
        }

        private void Start()
        {
            _generatorsModule.Progression.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalLevelMultipliersChange;
            _generatorsModule.Progression.OnGlobalLevelRateMultipliersChange += GeneratorsProgression_OnGlobalLevelMultipliersChange;
        }

        private void GeneratorsProgression_OnGlobalLevelMultipliersChange(float multiplier)
        {
            PlayEffect();
        }

        #endregion

        #region Methods

        [Button]
        private void PlayEffect()
        {
            // Each play first resets the arrow: 230 units below its anchor, opaque white and
            // active. A new play therefore starts from the bottom even after an earlier one faded
            // the arrow out.
            RectTransform _arrowTransform = _arrowImage.rectTransform;
            _arrowTransform.anchoredPosition = new Vector2(0f, -230f);
            _arrowImage.color = Color.white;
            _arrowTransform.gameObject.SetActive(true);

            // For 0.5 s the arrow rises to y 2150 while its alpha falls to 0. Join runs both
            // tweens together, and the completion callback hides the arrow again.
            DOTween.Sequence().Append(_arrowTransform.DOAnchorPosY(2150f, 0.5f)).Join(_arrowImage.DOFade(0f, 0.5f)).OnComplete(() =>
            {
                _arrowTransform.gameObject.SetActive(false);
            });
        }

        #endregion
    }
}
