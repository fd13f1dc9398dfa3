using DG.Tweening;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// One cell of the opened pack summary: a card and how many copies of it the pack gave.
    /// </summary>
    public class CardPanelQuantity : BetterBehaviour
    {
        [SerializeField]
        private CardPanel _cardPanel;
        [SerializeField]
        private TMP_Text _quantityText;
        [SerializeField]
        private float _showDuration = 0.2f;

        private Tweener _showTweener;

        #region Event Functions

        private void OnDestroy()
        {
            KillShowTweener();
        }

        #endregion

        #region Methods

        private void KillShowTweener()
        {
            if (_showTweener != null)
            {
                _showTweener.Kill();
                _showTweener = null;
            }
        }

        /// <summary>
        /// Fills the cell and keeps it hidden at zero scale until StartShowAnimation.
        /// </summary>
        public void Initialize(Card card, int quantity)
        {
            KillShowTweener();

            gameObject.SetActive(true);
            _cardPanel.Init(card);
            _quantityText.text = $"x{quantity}";
            RectTransform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Empties the cell and hides it; the card panel stops listening to its card.
        /// </summary>
        public void SetAsNull()
        {
            KillShowTweener();

            _cardPanel.SetEmpty();
            _quantityText.text = string.Empty;
            RectTransform.localScale = Vector3.one;
            gameObject.SetActive(false);
        }

        public void StartShowAnimation()
        {
            KillShowTweener();

            RectTransform.localScale = Vector3.zero;
            _showTweener = RectTransform.DOScale(1f, _showDuration).SetEase(Ease.OutBack).OnComplete(() =>
            {
                _showTweener = null;
            });
        }

        /// <summary>
        /// Skips to the shown state.
        /// </summary>
        public void StopShowAnimation()
        {
            KillShowTweener();

            RectTransform.localScale = Vector3.one;
        }

        #endregion
    }
}
