// Stands in for Unity's UnityEngine.CanvasGroup (in the UnityEngine namespace, as in Unity): alpha,
// interactable and blocksRaycasts for a UI subtree. Selectables below a group that is not
// interactable take no input.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1.0f;

        [SerializeField] private bool m_Interactable = true;

        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
