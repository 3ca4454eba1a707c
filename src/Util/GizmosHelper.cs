using UnityEngine;

namespace Util
{
    /// <summary>
    /// Editor gizmo shapes drawn with lines in the plane through a centre, facing a normal.
    /// </summary>
    public static class GizmosHelper
    {
        private const int CircleSegments = 32;

        public static void DrawCircle(Vector3 inCenter, Vector3 inNormal, float inRadius, Color inColor)
        {
            Vector3 right, forward;
            GetPlaneAxes(inNormal, out right, out forward);
            Gizmos.color = inColor;

            Vector3 last = inCenter + right * inRadius;
            for (int i = 1; i <= CircleSegments; i++)
            {
                float angle = 2f * Mathf.PI * i / CircleSegments;
                Vector3 point = inCenter + (right * Mathf.Cos(angle) + forward * Mathf.Sin(angle)) * inRadius;
                Gizmos.DrawLine(last, point);
                last = point;
            }
        }

        /// <summary>
        /// Two lines of length 2 * inRadius crossing at the centre.
        /// </summary>
        public static void DrawCross(Vector3 inCenter, Vector3 inNormal, float inRadius, Color inColor)
        {
            Vector3 right, forward;
            GetPlaneAxes(inNormal, out right, out forward);
            Gizmos.color = inColor;

            Gizmos.DrawLine(inCenter - right * inRadius, inCenter + right * inRadius);
            Gizmos.DrawLine(inCenter - forward * inRadius, inCenter + forward * inRadius);
        }

        /// <summary>
        /// A inSize.x by inSize.y rectangle centred on inCenter, cut into inWidthGrid columns and
        /// inHeightGrid rows (at least one each).
        /// </summary>
        public static void DrawPlane(Vector3 inCenter, Vector3 inNormal, Vector2 inSize, int inWidthGrid, int inHeightGrid, Color inColor)
        {
            Vector3 right, forward;
            GetPlaneAxes(inNormal, out right, out forward);
            Gizmos.color = inColor;

            int columns = Mathf.Max(inWidthGrid, 1);
            int rows = Mathf.Max(inHeightGrid, 1);
            Vector3 halfWidth = right * (inSize.x * 0.5f);
            Vector3 halfHeight = forward * (inSize.y * 0.5f);
            Vector3 corner = inCenter - halfWidth - halfHeight;

            for (int i = 0; i <= columns; i++)
            {
                Vector3 start = corner + right * (inSize.x * i / columns);
                Gizmos.DrawLine(start, start + halfHeight * 2f);
            }
            for (int i = 0; i <= rows; i++)
            {
                Vector3 start = corner + forward * (inSize.y * i / rows);
                Gizmos.DrawLine(start, start + halfWidth * 2f);
            }
        }

        /// <summary>
        /// Two unit axes at right angles to each other and to the normal (up when the normal is
        /// zero).
        /// </summary>
        private static void GetPlaneAxes(Vector3 inNormal, out Vector3 outRight, out Vector3 outForward)
        {
            Vector3 normal = inNormal == Vector3.zero ? Vector3.up : inNormal.normalized;
            // Any direction not along the normal gives a first axis through the cross product.
            Vector3 reference = Mathf.Abs(Vector3.Dot(normal, Vector3.up)) < 0.99f ? Vector3.up : Vector3.right;
            outRight = Vector3.Cross(normal, reference).normalized;
            outForward = Vector3.Cross(outRight, normal);
        }
    }
}
