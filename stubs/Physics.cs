// Plain stand-in for the Unity engine's physics: every collider is a sphere around its transform.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal float radius = 0.5f;

        public bool isTrigger;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Nearest collider on a layer in the mask that the ray enters within maxDistance; colliders
        /// that the ray starts inside are skipped.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();

            Vector3 dir = direction / direction.magnitude;

            foreach (Collider collider in Engine.All<Collider>())
            {
                Vector3 toCentre = collider.transform.position - origin;

                float along = Vector3.Dot(toCentre, dir);

                float miss = collider.radius * collider.radius - (Vector3.Dot(toCentre, toCentre) - along * along);

                float enter = along - (float)Math.Sqrt(miss);

                if ((layerMask & 1 << collider.gameObject.layer) != 0 && toCentre.magnitude > collider.radius && miss >= 0 && enter >= 0 && enter <= maxDistance)
                {
                    maxDistance = enter;

                    hitInfo.transform = collider.transform;
                }
            }

            return hitInfo.transform != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return Raycast(start, end - start, out RaycastHit hit, (end - start).magnitude, layerMask);
        }
    }
}
