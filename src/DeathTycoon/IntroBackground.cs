/*
 * Background layer for the intro. IntroScreen creates it and calls Setup, then Begin to fade it
 * in, AnimateBackground to scroll it, EndSequence to fade it out and Hide to remove it. Taps reach
 * the screen through Next.
 */
#region Namespaces

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MEC;
using Sirenix.OdinInspector;

#endregion //Namespaces

namespace com.RalleVel.DeathTycoon 
{ 
	public class IntroBackground : BetterBehaviour 
	{
		#region Inspector Variables
		[SerializeField] 
		private Image _overlay = null;
		[SerializeField] 
		private RectTransform _backgroundPanel = null;
		[SerializeField] 
		private Image _backgroundImage = null;
		[SerializeField] private ParticleSystem _backgroundParticlesPrefab = null;
		#endregion //Inspector Variables

		#region Member Variables
		private IntroScreen _screen = null;
		private Tweener _backgroundTweener = null;
		private ParticleSystem _backgroundParticles = null;
		#endregion //Member Variables

		#region Methods
		public void Setup(IntroScreen screen)
		{
			_screen = screen;
			// The Canvas on this object renders with the context's drag camera.
			GetComponent<Canvas>().worldCamera = _screen.Context.CameraDrag.Camera;
		}

		public void Begin(TweenCallback onEnd)
		{
			_backgroundPanel.gameObject.SetActive(true);
			// Particles are instantiated without a parent and kept for EndSequence.
			_backgroundParticles = Instantiate(_backgroundParticlesPrefab);
			// The image fades to white while the panel slides to y 0, both over 2 seconds; onEnd
			// runs when the sequence completes.
			DOTween
			   .Sequence()
			   .Append(_backgroundImage.DOColor(Color.white, 2f))
			   .Join(_backgroundPanel.DOAnchorPosY(0f, 2f))
			   .OnComplete(onEnd);
		}

		public void AnimateBackground()
		{
			// A slow 30-second scroll to x -1440; the tweener is nulled on completion so that
			// EndSequence can tell whether the scroll is still running.
			_backgroundTweener = _backgroundPanel
				.DOAnchorPosX(-1440f, 30f)
				.OnComplete(delegate
				{
					_backgroundTweener = null;
				});
		}

		public Sequence EndSequence()
		{
			Sequence returnSequence = DOTween.Sequence().Append(_backgroundImage.DOColor(Color.black, 0.5f));

			if (_backgroundTweener != null)
			{
				// Finishes the scroll at 9000 units per second: from x -540 it takes (-540 + 1440)
				// / 9000 = 0.1 seconds, and it is joined to the 0.5-second colour fade.
				float time = (_backgroundPanel.anchoredPosition.x + 1440f) / 9000f;
				returnSequence.Join(_backgroundPanel.DOAnchorPosX(-1440f, time));
			}

			if (_backgroundParticles != null)
			{
				// Emission stops, and each entry of the particle buffer gets a 0.5-second start
				// lifetime, the length of the colour fade.
				_backgroundParticles.Stop();
				ParticleSystem.Particle[] particles =
					new ParticleSystem.Particle[_backgroundParticles.main.maxParticles];
				_backgroundParticles.GetParticles(particles);
				for(int particleIndex = 0; particleIndex < particles.Length; particleIndex++)
				{
					particles[particleIndex].startLifetime = 0.5f;
				}
				_backgroundParticles.SetParticles(particles, _backgroundParticles.main.maxParticles);
			}

			return returnSequence;
		}

		public void Hide()
		{
			_backgroundPanel.gameObject.SetActive(false);
			// The overlay fades out over 1 second and is deactivated once the fade completes.
			_overlay.DOFade(0f, 1f).OnComplete(delegate { _overlay.gameObject.SetActive(false); } );
		}

		public void Next()
		{
			_screen.Next();
		}
		#endregion //Methods
	}
}
