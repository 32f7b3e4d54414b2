// Stand-in for the Unity engine: legacy particle emitter. No particles are simulated, so none are alive.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public int particleCount { get { return 0; } }
	}
}
