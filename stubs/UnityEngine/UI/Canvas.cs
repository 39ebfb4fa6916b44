// Stands in for Unity's UnityEngine.Canvas (in the UnityEngine namespace, as in Unity): the root or
// nested canvas of UI elements with its render mode, camera and sorting. Nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

        [SerializeField] private Camera m_Camera;

        [SerializeField] private float m_ScaleFactor = 1.0f;

        [SerializeField] private float m_ReferencePixelsPerUnit = 100.0f;

        [SerializeField] private bool m_OverrideSorting;

        [SerializeField] private int m_SortingLayerID;

        [SerializeField] private int m_SortingOrder;

        // A nested canvas uses the render mode and camera of the canvas above it.
        private Canvas parentCanvas
        {
            get { return transform.parent != null ? transform.parent.GetComponentInParent<Canvas>() : null; }
        }

        public RenderMode renderMode
        {
            get { return parentCanvas != null ? parentCanvas.renderMode : m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return parentCanvas != null ? parentCanvas.worldCamera : m_Camera; }
            set { m_Camera = value; }
        }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public float referencePixelsPerUnit
        {
            get { return m_ReferencePixelsPerUnit; }
            set { m_ReferencePixelsPerUnit = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayer.NameToID(value); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }
}
