/*
 * Drives the reveal of one sprite piece of a building: PrepareExpand shows a hidden piece with its
 * shader flash value at full, and a later Expand fades that flash out and plays pooled sparks on
 * the sprite.
 */
namespace com.RalleVel.DeathTycoon
{
	using DG.Tweening;
	using Sirenix.OdinInspector;
	using UnityEngine;

	public class BuildingComponent : BetterBehaviour
	{
		private SpriteRenderer _renderer;
		private bool _readyToExpand = false;

		public SpriteRenderer Renderer
		{
			get
			{
				if (_renderer == null)
				{
					_renderer = GetComponent<SpriteRenderer>();
				}
				return _renderer;
			}
		}

		[Button, ShowIf("EditorHasRenderer", true), HideInEditorMode]
		private void Flash()
		{
			Renderer.material.DOFloat(0, "_FlashAmount", 1).SetEase(Ease.InOutFlash);
		}

		[Button, ShowIf("EditorHasRenderer", true), HideInEditorMode]
		private void Sparks()
		{
			Singleton<ObjectPoolsManager>.Instance.SparksPool.Activate(Renderer, 5, 1.5f);
		}

		public void PrepareExpand()
		{
			// Only a piece that was inactive gets armed, so calling Expand on a piece that was
			// already visible, or that has no SpriteRenderer, plays nothing.
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
				if (Renderer != null)
				{
					Renderer.material.SetFloat("_FlashAmount", 1);
					_readyToExpand = true;
				}
			}
		}

		public void Expand()
		{
			if (_readyToExpand)
			{
				// The flag is cleared before the effects so that each PrepareExpand yields at most
				// one flash and spark burst.
				_readyToExpand = false;
				Flash();
				Sparks();
			}
		}
	}
}
