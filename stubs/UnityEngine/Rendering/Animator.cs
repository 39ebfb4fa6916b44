// Stands in for Unity's Animator and AnimatorStateInfo. Nothing is animated: the animator
// keeps the played state and its time. The prefab lists the states as clips, e.g.
//   "Animator": {"clips":[{"name":"Shake","length":0.5,"events":["OnShakeEnd"],"next":"Idle"},
//                         {"name":"Idle","length":1}]}
// When a played clip's length has passed (time scaled by speed), each of its events is sent
// to the GameObject with SendMessage, once per play, and then the state moves on to "next"
// if the clip names one (the state machine's exit transition). The first clip is the default
// state until something is played. A clip's curves hold properties of components on the same
// object while its state plays: "curves":[{"type":"Button","property":"interactable","value":0}]
// (a bool takes value != 0).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class Clip
        {
            public string name;
            public float length;
            public string[] events;
            public string next;
            public Curve[] curves;
        }

        [Serializable]
        public class Curve
        {
            public string type;
            public string property;
            public float value;
        }

        [SerializeField]
        private List<Clip> clips = new List<Clip>();
        [SerializeField]
        private float m_Speed = 1f;
        [SerializeField]
        private string m_State;
        [SerializeField]
        private float m_StateTime;
        [SerializeField]
        private bool m_EventsSent;
        [SerializeField]
        private int m_PlayCount;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public static int StringToHash(string name)
        {
            // CRC-32 of the UTF-8 bytes, as Unity hashes state names.
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        /// <summary>
        /// normalizedTime negative infinity keeps the time when the state is already playing,
        /// else starts it from 0. The layer is ignored (one layer).
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == CurrentStateName())
                {
                    return;
                }
                normalizedTime = 0f;
            }
            Clip clip = FindClip(stateName);
            m_State = stateName;
            m_StateTime = normalizedTime * (clip != null ? clip.length : 0f);
            m_EventsSent = false;
            m_PlayCount++;
            if (clip != null && clip.curves != null)
            {
                foreach (Curve curve in clip.curves)
                {
                    foreach (Component c in GetComponents<Component>())
                    {
                        PropertyInfo p = c.GetType().Name == curve.type ? c.GetType().GetProperty(curve.property) : null;
                        if (p != null)
                        {
                            p.SetValue(c, p.PropertyType == typeof(bool) ? curve.value != 0 : Convert.ChangeType(curve.value, p.PropertyType));
                        }
                    }
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string state = CurrentStateName();
            Clip clip = FindClip(state);
            float length = clip != null ? clip.length : 0f;
            return new AnimatorStateInfo(state, length, length > 0f ? m_StateTime / length : 0f);
        }

        private void Update()
        {
            if (string.IsNullOrEmpty(m_State))
            {
                return;
            }
            m_StateTime += Time.deltaTime * m_Speed;
            Clip clip = FindClip(m_State);
            if (clip == null || m_EventsSent || m_StateTime < clip.length)
            {
                return;
            }
            m_EventsSent = true;
            int playCount = m_PlayCount;
            if (clip.events != null)
            {
                foreach (string method in clip.events)
                {
                    gameObject.SendMessage(method);
                }
            }
            // An event handler that played another state wins over the exit transition.
            if (!string.IsNullOrEmpty(clip.next) && playCount == m_PlayCount)
            {
                Play(clip.next, 0, 0f);
            }
        }

        private string CurrentStateName()
        {
            if (!string.IsNullOrEmpty(m_State))
            {
                return m_State;
            }
            return clips != null && clips.Count > 0 ? clips[0].name : string.Empty;
        }

        private Clip FindClip(string stateName)
        {
            if (clips == null)
            {
                return null;
            }
            foreach (Clip clip in clips)
            {
                if (clip.name == stateName)
                {
                    return clip;
                }
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string mName;
        private readonly float mLength;
        private readonly float mNormalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            mName = name;
            mLength = length;
            mNormalizedTime = normalizedTime;
        }

        public int shortNameHash
        {
            get { return Animator.StringToHash(mName ?? string.Empty); }
        }

        public float length
        {
            get { return mLength; }
        }

        public float normalizedTime
        {
            get { return mNormalizedTime; }
        }

        /// <summary>
        /// Matches the state's name or its "Base Layer." path.
        /// </summary>
        public bool IsName(string name)
        {
            return name == mName || name == "Base Layer." + mName;
        }
    }
}
