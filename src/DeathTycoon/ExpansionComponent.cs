/*
 * One part of a generator that an expansion step reveals with a flash and sparks. PrepareExpand
 * and Expand work as a pair. PrepareExpand switches on a hidden part and sets its flash to full; a
 * later Expand fades the flash and spawns sparks once.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;

namespace com.RalleVel.DeathTycoon
{
    public class ExpansionComponent : BetterBehaviour
    {
        public SpriteRenderer Renderer
        {
            get
            {
                // The SpriteRenderer is looked up again whenever the cached value is null.
                if (_renderer == null)
                {
                    _renderer = GetComponent<SpriteRenderer>();
                }

                return _renderer;
            }
        }
        private SpriteRenderer _renderer;
        
        
        [Button, HideInEditorMode, ShowIf("EditorHasRenderer")]
        private void Flash()
        {
            Renderer.material.DOFloat(0.0f, "_FlashAmount", 1.0f).SetEase(Ease.InOutFlash);
        }

        [Button, HideInEditorMode, ShowIf("EditorHasRenderer")]
        private void Sparks()
        {
            ObjectPoolsManager.Instance.SparksPool.Activate(Renderer, 5, 1.5f);
        }

        private bool _readyToExpand;

        public void PrepareExpand()
        {
            // Parts that are already active are left unmarked, so they do not flash again when a
            // later step still shows them.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                if (Renderer != null)
                {
                    Renderer.material.SetFloat("_FlashAmount", 1.0f);
                    _readyToExpand = true;
                }
            }
        }

        public void Expand()
        {
            if (_readyToExpand)
            {
                _readyToExpand = false;
                Flash();
                Sparks();
            }
        }
    }

}
