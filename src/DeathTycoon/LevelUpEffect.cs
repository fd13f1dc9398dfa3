/*
 * Plays a level-up animation. A pan rises from below through this panel over _panDuration while
 * arrows spawn every _arrowGenerationDelay seconds. Arrows come from a pool that is built on the
 * first Play and reused after that.
 */
using DG.Tweening;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class LevelUpEffect : BetterBehaviour
    {
        [SerializeField] private float _panDuration = 1.2f;
        [SerializeField] private RectTransform _pan;

        [SerializeField] private float _arrowUpDuration = 1.0f;
        [SerializeField] private float _arrowUpDistance = 250.0f;
        [SerializeField] private float _arrowGenerationDelay = 0.02f;
        [SerializeField] private Image _arrowPrefab;
        private Image[] _arrows;

        private void CreateArrow()
        {
            // Takes the first free arrow. A slot is null while its arrow is flying, and if every
            // slot is null, no arrow spawns on this tick.
            for (int i = 0; i < _arrows.Length; i++)
            {
                if (_arrows[i] != null)
                {
                    int arrowIndex = i;
                    Image arrow = _arrows[arrowIndex];

                    RectTransform arrowRect = arrow.rectTransform;
                    arrowRect.anchoredPosition = new Vector2(Random.Range(-300f, 300f), Random.Range(120f, 250f));

                    float arrowScale = Random.Range(0.5f, 1f);
                    arrowRect.localScale = new Vector3(arrowScale, arrowScale, 1);

                    arrow.color = Color.white;
                    arrow.gameObject.SetActive(true);

                    // The arrow fades out within 0.2 seconds while its rise keeps going for the
                    // full _arrowUpDuration.
                    arrow.DOFade(0, 0.2f).SetEase(Ease.InQuad);
                    arrow.rectTransform.DOAnchorPosY(arrow.rectTransform.anchoredPosition.y + _arrowUpDistance, _arrowUpDuration).OnComplete(() =>
                    {
                        arrow.gameObject.SetActive(false);
                        _arrows[arrowIndex] = arrow;
                    });

                    // Marks the slot as busy; the rise tween's callback puts the arrow back after
                    // hiding it.
                    _arrows[arrowIndex] = null;
                    break;
                }
            }
        }

        [Button("Play Effects")]
        public void Play()
        {
            if (_arrows == null)
            {
                // Sized to cover the arrows alive during one arrow's flight. With the defaults,
                // ceil(1.0 / 0.02) + 1 = 51.
                int arrowCount = Mathf.CeilToInt(_arrowUpDuration / _arrowGenerationDelay) + 1;
                _arrows = new Image[arrowCount];
                for (int i = 0; i < arrowCount; i++)
                {
                    _arrows[i] = Instantiate(_arrowPrefab, _pan);
                    _arrows[i].gameObject.SetActive(false);
                }
            }

            // Starts the pan one full height below its anchor so it rises into view.
            _pan.anchoredPosition = new Vector2(0, -_pan.sizeDelta.y);

            gameObject.SetActive(true);
            // The pan travels up to this effect's own height, and then the whole effect
            // deactivates itself.
            _pan.DOAnchorPosY(RectTransform.sizeDelta.y, _panDuration).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });


            // Calls CreateArrow every _arrowGenerationDelay seconds for _panDuration seconds,
            // about 60 ticks with the defaults.
            Timing.CallPeriodically(_panDuration, _arrowGenerationDelay, CreateArrow);
        }
    }
}
