// Stands in for Unity's Camera: an orthographic camera whose view is the screen (Screen.width
// x Screen.height pixels) mapped onto 2 * orthographicSize world units of height around the
// camera's position. Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        private bool m_Orthographic = true;
        [SerializeField]
        private float m_OrthographicSize = 5f;

        /// <summary>
        /// The enabled camera tagged "MainCamera", else the first enabled camera in the scene.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>
        /// World to pixels (origin bottom-left); z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float unitsToPixels = pixelHeight / (2f * m_OrthographicSize);
            return new Vector3((position.x - camera.x) * unitsToPixels + pixelWidth * 0.5f,
                (position.y - camera.y) * unitsToPixels + pixelHeight * 0.5f,
                position.z - camera.z);
        }

        /// <summary>
        /// Pixels (origin bottom-left) to world; z is the distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float pixelsToUnits = 2f * m_OrthographicSize / pixelHeight;
            return new Vector3(camera.x + (position.x - pixelWidth * 0.5f) * pixelsToUnits,
                camera.y + (position.y - pixelHeight * 0.5f) * pixelsToUnits,
                camera.z + position.z);
        }
    }
}
