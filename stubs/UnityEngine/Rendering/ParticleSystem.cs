// Engine stand-in: a particle system emits nothing; its emission switch is kept.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool mEmissionEnabled = true;

        public ParticleSystem() { }

        /// <summary>A handle on the system's emission settings: changing it changes the system.</summary>
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem mSystem;

            internal EmissionModule(ParticleSystem system) { mSystem = system; }

            public bool enabled
            {
                get { return mSystem != null && mSystem.mEmissionEnabled; }
                set { if (mSystem != null) mSystem.mEmissionEnabled = value; }
            }
        }
    }
}
