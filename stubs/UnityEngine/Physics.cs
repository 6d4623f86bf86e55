// Stand-in for the Unity engine (not the engine itself): bodies that move by their velocity, and
// raycasts against box colliders. No collisions, no gravity.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class PhysicsMaterial : Object
    {
        public PhysicsMaterial() : this("") { }
        public PhysicsMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        private PhysicsMaterial instance;
        public bool isTrigger { get; set; }
        public PhysicsMaterial sharedMaterial { get; set; }

        /// <summary>This collider's own copy of its material, named with " (Instance)".</summary>
        public PhysicsMaterial material => instance ??= new PhysicsMaterial((sharedMaterial == null ? "Default" : sharedMaterial.name) + " (Instance)");
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Rigidbody : Component
    {
        private Vector3 force;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public Vector3 linearVelocity { get; set; }

        public void AddForce(Vector3 force) => this.force += force;

        internal void Simulate(float deltaTime)
        {
            if (!isKinematic && gameObject.activeCache)
            {
                linearVelocity += force / mass * deltaTime;
                transform.position += linearVelocity * deltaTime;
            }
            force = Vector3.zero;
        }
    }

    public static class Physics
    {
        /// <summary>Nearest box collider on the mask's layers along the ray; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool found = false;
            var end = origin + direction.normalized * maxDistance;
            // Only BoxCollider components are tested, so a ray passes through every other
            // collider, unlike Unity, which tests all collider types.
            foreach (var box in Engine.Live<BoxCollider>())
            {
                if (!box.gameObject.activeCache || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;

                var a = box.transform.InverseTransformPoint(origin) - box.center;
                var b = box.transform.InverseTransformPoint(end) - box.center;
                float enter = 0f, exit = 1f;
                int axis = -1;
                float side = 0f;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    float half = box.size[i] / 2f, d = b[i] - a[i];
                    if (System.Math.Abs(d) < 1e-9f)
                    {
                        if (System.Math.Abs(a[i]) > half) exit = -1f;
                        continue;
                    }
                    float t1 = (-half - a[i]) / d, t2 = (half - a[i]) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter || (axis < 0 && t1 >= enter)) { enter = t1; axis = i; side = d > 0 ? -1f : 1f; }
                    if (t2 < exit) exit = t2;
                }
                if (axis < 0 || enter > exit || enter * maxDistance >= (found ? hitInfo.distance : maxDistance + 1f)) continue;

                var localNormal = Vector3.zero;
                localNormal[axis] = side;
                found = true;
                hitInfo = new RaycastHit
                {
                    point = origin + direction.normalized * (enter * maxDistance),
                    normal = (box.transform.rotation * localNormal).normalized,
                    distance = enter * maxDistance,
                    collider = box,
                };
            }
            return found;
        }
    }
}
