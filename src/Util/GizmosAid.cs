using UnityEngine;

namespace Util
{
    /// <summary>
    /// Draws an editor gizmo at this object's position plus Offset, shaped by Type.
    /// </summary>
    public class GizmosAid : MonoBehaviour
    {
        public enum EDrawType
        {
            Circle,
            Sphere,
            Plane,
            Cross 
        }

        public EDrawType Type;
        public int WidthGrid;
        public Vector3 Offset = new Vector3(0, 0, 0);
        public Vector3 FaceVector = new Vector3(0, 1, 0);
        public float Radius = 1;
        public Vector2 Size = Vector2.zero;
        public int HeightGrid = 1;
        public Color Color = Color.white;

        void OnDrawGizmos()
        {
            // Sets the gizmo colour for the sphere; the helper drawers also receive Color
            // directly.
            Gizmos.color = Color;
            switch (Type)
            {
                // Circle Usage:
                // 1. Offset: offset from the gameobject's position.
                // 2. FaceVector
                // 3. Radius: self explained.
                // 4. Color: self explained.
                case EDrawType.Circle:
                    GizmosHelper.DrawCircle(transform.position + Offset, FaceVector , Radius, Color);
                    break;
                case EDrawType.Sphere:
                    Gizmos.DrawSphere(transform.position + Offset, Radius);
                    break;
                // Plane Usage:
                // 1. Offset: offset from the gameobject's position.
                // 2. FaceVector: surface normal.
                // 3. WidthGrid: number of divided grid of the width of the plane.
                // 4. HeightGrid: number of divided grid of the height of the plane.
                // 5. Size: width and height of the plane.
                // 5. Color: line color.
                case EDrawType.Plane:
                    GizmosHelper.DrawPlane(transform.position + Offset, FaceVector, Size, WidthGrid, HeightGrid, Color);
                    break;
                // Cross Usage:
                // 1. Offset: offset from the gameobject's position.
                // 2. FaceVector: surface normal.
                // 3. Radius: self explanaed.
                // 4. Color: line color.
                case EDrawType.Cross:
                    GizmosHelper.DrawCross(transform.position + Offset, FaceVector, Radius, Color);
                    break;
            }
        }
    }
}
