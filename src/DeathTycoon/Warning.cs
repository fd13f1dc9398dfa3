namespace com.RalleVel.DeathTycoon
{
    using DG.Tweening;
    using MEC;
    using TMPro;
    using UnityEngine;

    [RequireComponent(typeof(RectTransform))]
    public class Warning : BetterBehaviour
    {
        [SerializeField]
        private TMP_Text _warningText = null;

        /// <summary>
        /// States if the warning is visible or not.
        /// </summary>
        private bool _isVisible = false;

        [SerializeField]
        private float _upAnimation = 180f;

        /// <summary>
        /// This method hides the warning.
        /// </summary>
        private void Hide()
        {
            this.Transform.DOLocalMoveY(this.Transform.localPosition.y - this._upAnimation, 0.15f)
                .OnComplete(() =>
                {

                    this.gameObject.SetActive(false);
                    // The flag clears only after the slide-down finishes, so a Show during those
                    // 0.15 s is ignored.
                    this._isVisible = false;
                });
        }

        /// <summary>
        /// It shows the warning.
        /// </summary>
        /// <param name="warningText"></param>
        public void Show(string warningText)
        {
            this._warningText.text = warningText;
            this.Show();
        }

        /// <summary>
        /// It shows the warning.
        /// </summary>
        public void Show()
        {
            // While visible, repeat calls do nothing, but Show(string) has already swapped the
            // text, so the newer message appears in the open warning.
            if (!this._isVisible)
            {
                this._isVisible = true;
                this.gameObject.SetActive(true);

                // Rises by _upAnimation in 0.15 s; Hide later moves it down by the same amount,
                // back to where it started.
                this.Transform.DOLocalMoveY(this.Transform.localPosition.y + this._upAnimation, 0.15f);

                // After 1.2 s it hides itself; the delayed call is tied to this GameObject.
                Timing.CallDelayed(1.2f, () =>
                {
                    this.Hide();

                }, gameObject);
            }
        }
    }
}
