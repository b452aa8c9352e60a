// Stand-in for the game engine's physics: its world is one flat ground, the plane y = 0 on layer 0.
namespace UnityEngine
{
    /// <summary>
    /// A plane through a point, facing its normal.
    /// </summary>
    public struct Plane
    {
        Vector3 m_normal;
        float m_distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_normal = inNormal.normalized;
            m_distance = -Vector3.Dot(m_normal, inPoint);
        }

        /// <summary>
        /// True when the point lies on the normal's side.
        /// </summary>
        public bool GetSide(Vector3 point)
        {
            return Vector3.Dot(m_normal, point) + m_distance > 0f;
        }
    }

    /// <summary>
    /// A half line from an origin.
    /// </summary>
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    /// <summary>
    /// Where a ray hit.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
    }

    /// <summary>
    /// A set of layers, one bit each.
    /// </summary>
    public struct LayerMask
    {
        int m_mask;

        public int value { get { return m_mask; } set { m_mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_mask; }
        public static implicit operator LayerMask(int value) { LayerMask mask = new LayerMask(); mask.m_mask = value; return mask; }
    }

    /// <summary>
    /// Casts rays on the ground.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// Hits the ground when the mask holds layer 0, the ray goes down and the ground lies within
        /// maxDistance of its origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if ((layerMask & 1) == 0 || ray.direction.y >= 0f)
                return false;
            float t = ray.origin.y / -ray.direction.y;
            if (t < 0f || t > maxDistance)
                return false;
            hitInfo.point = ray.origin + ray.direction * t;
            return true;
        }
    }
}
