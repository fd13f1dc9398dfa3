/*
 * Plays a short flying-icon burst for a generator upgrade and pools the effect objects. The pool
 * places an instance under the given parent and Play runs its tweens. The completion callback then
 * returns the instance to the pool.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
	[RequireComponent(typeof(Image))]
    public class UpgradeGeneratorEffect : BetterBehaviour
    {
		#region Variables

#pragma warning disable 0649
#pragma warning disable CS0414

		[SerializeField][BoxGroup("Animation")] private float _minTotalRotation = 90f;
		[SerializeField][BoxGroup("Animation")] private float _maxTotalRotation = 720f;
		[SerializeField][BoxGroup("Animation")] private Vector2 _minEndOffset;
		[SerializeField][BoxGroup("Animation")] private Vector2 _maxEndOffset;

#pragma warning restore CS0414
#pragma warning restore 0649

		private Image _image;

		#endregion

		#region Properties

		private Image Image
		{
			get
			{
				// Caches the Image on first use; RequireComponent ensures one exists.
				if (_image == null)
					_image = GetComponent<Image>();

				return _image;
			}
		}

		#endregion

		#region Methods

		public void Play(Sprite generatorIcon, Action onComplete)
		{
			// Resets sprite, colour, scale and position, because a reused instance comes back
			// faded, shrunk, rotated and moved.
			Image.sprite = generatorIcon;
			Image.color = Color.white;
			RectTransform.localScale = Vector3.one;
			RectTransform.anchoredPosition = Vector2.zero;

			// The end x is random within the offset range and the end y is fixed at -150. The
			// offsets' y values set the jump height instead.
			Vector2 endPosition = new Vector2(UnityEngine.Random.Range(_minEndOffset.x, _maxEndOffset.x), -150f);
			float jumpPower = UnityEngine.Random.Range(_minEndOffset.y, _maxEndOffset.y);

			// All four tweens last 0.5 s: a fade, a spin by a random angle, a shrink to half size
			// and a jump along an arc. FastBeyond360 lets an angle such as 720 make two full
			// turns.
			DOTween.Sequence().Append(Image.DOFade(0f, 0.5f).SetEase(Ease.InQuad))
				.Join(RectTransform.DORotate(new Vector3(0f, 0f, UnityEngine.Random.Range(_minTotalRotation, _maxTotalRotation)), 0.5f, RotateMode.FastBeyond360))
				.Join(RectTransform.DOScale(0.5f, 0.5f).SetEase(Ease.InQuad))
				.Join(RectTransform.DOJumpAnchorPos(endPosition, jumpPower, 1, 0.5f, false))
				.OnComplete(() => 
				{ 
					// The callback is invoked without a null check, so callers must pass one.
					onComplete(); 
				});
		}

		#endregion
	}

	public class UpgradeGeneratorEffectPool : ObjectPool<UpgradeGeneratorEffect>
	{
		public void Activate(RectTransform parent, Sprite generatorSprite)
		{
			var activeEffect = PickFromPoolAndSetInWorld(parent);
			activeEffect.Play(generatorSprite, () =>
			{
				// The instance goes back to the pool only after its animation finishes.
				ReturnToPool(activeEffect);
			});
		}
	}
}
