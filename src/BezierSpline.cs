using UnityEngine;

namespace My2DTools
{
    /// <summary>
    /// A cubic Bezier curve through four world-space control points: it starts at point 0, ends at
    /// point 3 and is pulled towards points 1 and 2. An ActionRunMoveTo with this as its path
    /// follows it.
    /// </summary>
    public class BezierSpline : MonoBehaviour
    {
        [SerializeField]
        private Vector3[] points;

        /// <summary>
        /// Puts all four control points at this object's position.
        /// </summary>
        public void Reset()
        {
            points = new Vector3[4];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = transform.position;
            }
        }

        public void SetControlPoint(int index, Vector3 point)
        {
            points[index] = point;
        }

        /// <summary>
        /// The point at t (0 = start, 1 = end).
        /// </summary>
        public Vector3 GetPoint(float t)
        {
            float u = 1f - t;
            return points[0] * (u * u * u)
                   + points[1] * (3f * u * u * t)
                   + points[2] * (3f * u * t * t)
                   + points[3] * (t * t * t);
        }
    }
}
