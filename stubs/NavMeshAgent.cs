// Plain stand-in for the Unity engine's NavMeshAgent: there is no navmesh, the agent goes straight
// towards its destination at its speed and faces the way it goes.
using System;

namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 destination;

        private bool stopped;

        public float speed = 3.5f;

        public Vector3 velocity { get; private set; }

        public bool hasPath { get; private set; }

        /// <summary>
        /// Always false here, whereas in Unity it is true while a path is still being computed.
        /// </summary>
        public bool pathPending => false;

        public float remainingDistance => hasPath ? (destination - transform.position).magnitude : 0;

        public Vector3 desiredVelocity => hasPath && !stopped && remainingDistance > 0 ? speed / remainingDistance * (destination - transform.position) : new Vector3();

        public bool SetDestination(Vector3 target)
        {
            destination = target;

            return hasPath = true;
        }

        public void ResetPath() => hasPath = false;

        public void Stop() => stopped = true;

        public void Resume() => stopped = false;

        internal override void Tick(float deltaTime)
        {
            velocity = enabled ? desiredVelocity : new Vector3();

            if (velocity.magnitude == 0)
                return;

            transform.eulerAngles = new Vector3(0, (float)(Math.Atan2(velocity.x, velocity.z) * 180 / Math.PI + 360) % 360, 0);

            transform.position += Math.Min(deltaTime, remainingDistance / speed) * velocity;
        }
    }
}
