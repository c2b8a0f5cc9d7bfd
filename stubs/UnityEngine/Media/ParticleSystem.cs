// Engine stand-in: plain replacement of UnityEngine's ParticleSystem (with Particle): it emits particles at its rate,
// moves them and removes them when their lifetime is over; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Simulates particles without drawing them. Each engine update ages and moves the stored
    /// particles and drops the expired ones. Then, while playing, it adds particles at emissionRate
    /// per second for duration seconds, carrying any fraction of a particle over to the next
    /// update. Awake is done on the first use of the system.
    /// </summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float remainingLifetime;
            public float startLifetime;
            public Color32 startColor;
        }

        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public int maxParticles = 1000;
        public float time;
        List<Particle> m_Particles = new List<Particle>();
        bool m_Playing;
        float m_EmitDebt;
        [NonSerialized] bool m_Awake;

        public bool isPlaying
        {
            get { Begin(); return m_Playing; }
        }

        public bool isStopped
        {
            get { Begin(); return !m_Playing; }
        }

        public int particleCount
        {
            get { return m_Particles.Count; }
        }

        // Play and Stop reach the particle systems below too, as the engine's do by default.
        public void Play(bool withChildren = true)
        {
            Begin();
            if (!m_Playing)
            {
                m_Playing = true;
                time = 0f;
                m_EmitDebt = 0f;
            }
            if (withChildren)
                ForChildren(ps => ps.Play(false));
        }

        // Emission stops; the particles alive live on.
        public void Stop(bool withChildren = true)
        {
            Begin();
            m_Playing = false;
            if (withChildren)
                ForChildren(ps => ps.Stop(false));
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count && m_Particles.Count < maxParticles; i++)
            {
                // Every particle starts at the origin and moves along forward at startSpeed.
                // Unlike Unity, this stub applies no shape module and no randomness.
                m_Particles.Add(new Particle
                {
                    position = Vector3.zero,
                    velocity = Vector3.forward * startSpeed,
                    remainingLifetime = startLifetime,
                    startLifetime = startLifetime,
                    startColor = startColor
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                m_Particles.Add(particles[i]);
        }

        void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (ps != this)
                    action(ps);
            }
        }

        // Awake, done on first use: a system set to play on awake starts playing.
        void Begin()
        {
            if (m_Awake)
                return;
            m_Awake = true;
            m_Playing = false;
            m_Particles.Clear();
            if (playOnAwake)
                Play(false);
        }

        internal override void EngineUpdate()
        {
            Begin();
            float dt = Time.deltaTime;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }
            if (!m_Playing)
                return;
            // Emission runs for the duration, again and again when looping; a finished system stops when its
            // last particle is gone.
            if (time < duration)
            {
                float step = Math.Min(dt, duration - time);
                m_EmitDebt += emissionRate * step;
                int n = (int)m_EmitDebt;
                m_EmitDebt -= n;
                Emit(n);
            }
            time += dt;
            if (time >= duration)
            {
                if (loop)
                    time -= duration;
                else
                {
                    time = duration;
                    if (m_Particles.Count == 0)
                        m_Playing = false;
                }
            }
        }
    }
}
