// Stands in for Unity's ParticleSystem: no particles, only the timing the game reads
// (main.duration, main.startLifetime) and whether it is playing. It plays on enable and stops
// after duration plus the longest start lifetime. Prefab keys: "duration", "startLifetime"
// ({"constantMax": seconds}), "playOnAwake".
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField]
            private float m_ConstantMin;
            [SerializeField]
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = constant;
                m_ConstantMax = constant;
            }

            public float constant
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            public float constantMin
            {
                get { return m_ConstantMin; }
                set { m_ConstantMin = value; }
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        /// <summary>
        /// A view onto the particle system's serialized main settings.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system)
            {
                mSystem = system;
            }

            public float duration
            {
                get { return mSystem.duration; }
                set { mSystem.duration = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return mSystem.startLifetime; }
                set { mSystem.startLifetime = value; }
            }
        }

        [SerializeField]
        private float duration = 5f;
        [SerializeField]
        private MinMaxCurve startLifetime = new MinMaxCurve(5f);
        [SerializeField]
        private bool playOnAwake = true;
        [SerializeField]
        private bool m_Playing;
        [SerializeField]
        private float m_Time;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public void Play()
        {
            m_Playing = true;
            m_Time = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void Update()
        {
            if (!m_Playing)
            {
                return;
            }
            m_Time += Time.deltaTime;
            // Looping is not modelled, so the system always stops here. In Unity a looping system,
            // which is the default, keeps playing.
            if (m_Time >= duration + startLifetime.constantMax)
            {
                m_Playing = false;
            }
        }
    }
}
