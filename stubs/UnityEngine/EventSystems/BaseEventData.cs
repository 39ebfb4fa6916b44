// Stands in for Unity's UnityEngine.EventSystems.BaseEventData: the data passed to event handlers;
// a handler may mark it used.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private bool m_Used;

        public BaseEventData(EventSystem eventSystem)
        {
        }

        public bool used
        {
            get { return m_Used; }
        }

        public void Use()
        {
            m_Used = true;
        }
    }
}
