// Stand-in for Unity's ParticleSystem: play state and a particle buffer, nothing is simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private Particle[] _particles = new Particle[0];
        private MainModule _main = new MainModule { duration = 5f, maxParticles = 1000 };

        public struct Particle
        {
            public float startLifetime { get; set; }
        }

        // Unity's module is a view onto the system; here it holds the settings itself.
        public struct MainModule
        {
            public float duration { get; set; }
            public int maxParticles { get; set; }
        }

        public MainModule main => _main;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, _particles.Length);
            System.Array.Copy(_particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles = new Particle[System.Math.Min(size, particles.Length)];
            System.Array.Copy(particles, _particles, _particles.Length);
        }
    }
}
