/*
 * Animates a menu tab between selected and unselected. Selecting raises the button base and fades
 * in the highlight image; unselecting lowers the base and fades the image out, each over 0.2 s
 * with DOTween. Selected changes the state instantly with no animation, which MenuView uses just
 * before activating a button.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon {
    public class SelectMenuButton : BetterBehaviour
    {
        [SerializeField] private RectTransform _buttonBase;
        [SerializeField] private Image _selectedImage;

        private Sequence _tweener;

        [SerializeField] private bool _selected;
        /// <summary>
        /// A change snaps the base to y 71 or 56 and sets the image alpha to 1 or 0. Assigning the
        /// current value does nothing.
        /// </summary>
        public bool Selected
        {
            get => this._selected;
            set
            {
                if (value != this._selected)
                {
                    this._selected = value;

                    if (this._selected)
                    {
                        _buttonBase.anchoredPosition = new Vector2(_buttonBase.anchoredPosition.x, 71f);
                        _selectedImage.color = Color.white;
                    }
                    else
                    {
                        _buttonBase.anchoredPosition = new Vector2(_buttonBase.anchoredPosition.x, 56f);
                        _selectedImage.color = new Color(1,1,1,0);
                    }
                }
            }
        }

        /// <summary>
        /// Each time the object is enabled, the highlight image's active state is matched to
        /// _selected, which covers a Selected value set while the object was inactive.
        /// </summary>
        private void OnEnable()
        {
            _selectedImage.gameObject.SetActive(_selected);
        }

        /// <summary>
        /// Does nothing, and never calls onComplete, when the button is already selected. Any
        /// running tween is killed first, so a Select interrupted by Unselect never reaches its
        /// onComplete.
        /// </summary>
        public void Select(Action onComplete = null)
        {
            if (_selected == false)
            {
                _selected = true;

                if (_tweener != null)
                {
                    _tweener.Kill();
                }

                _selectedImage.gameObject.SetActive(true);

                _tweener = DOTween.Sequence()
                                  .Append(_buttonBase.DOAnchorPosY(75f, 0.2f))
                                  .Join(_selectedImage.DOFade(1f, 0.2f))
                                  .OnComplete(() =>
                                  {
                                      _tweener = null;

                                      onComplete?.Invoke();
                                  });
            }
        }
        /// <summary>
        /// The highlight image is deactivated only after the fade-out completes.
        /// </summary>
        public void Unselect(Action onComplete = null)
        {
            if(_selected == true)
            {
                _selected = false;

                if (_tweener != null)
                {
                    _tweener.Kill();
                }

                _tweener = DOTween.Sequence()
                                  .Append(_buttonBase.DOAnchorPosY(60f, 0.2f))
                                  .Join(_selectedImage.DOFade(0f, 0.2f))
                                  .OnComplete(() =>
                                  {
                                      _tweener = null;

                                      _selectedImage.gameObject.SetActive(false);
                                      
                                      onComplete?.Invoke();
                                  });
            }
        }
    }
}
