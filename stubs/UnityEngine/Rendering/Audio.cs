// Stands in for Unity's AudioSource and AudioClip: no sound. A source keeps the clip it was
// given and its loop setting, and counts as playing from Play (with a clip) until Stop; clip
// lengths are not known.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_audioClip;
        [SerializeField]
        private bool m_Loop;
        [SerializeField]
        private bool m_Playing;

        public AudioClip clip
        {
            get { return m_audioClip; }
            set { m_audioClip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public void Play()
        {
            m_Playing = m_audioClip != null;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
