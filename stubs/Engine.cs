// Plain stand-in for the Unity engine's player loop, the one entry here that is not Unity's: it
// loads the scene built in code and runs its frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static readonly List<GameObject> scene = new List<GameObject>();

        /// <summary>Empties the scene, its assets and the clock, for a new scene to be built.</summary>
        public static void New()
        {
            scene.Clear();

            Resources.assets.Clear();

            touching.Clear();

            Time.realtimeSinceStartup = 0;
        }

        /// <summary>Loads the built scene: Awake on every MonoBehaviour in it.</summary>
        public static void Load() => Awake(scene.ToList());

        /// <summary>
        /// One frame: Start and Update on the enabled MonoBehaviours, then agents, animators,
        /// animations and sources move on, then triggers that start to overlap are told.
        /// </summary>
        public static void Frame(float length)
        {
            Time.deltaTime = length;

            Time.realtimeSinceStartup += length;

            foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(b => b.enabled))
            {
                if (!behaviour.started)
                    behaviour.Send("Start");

                behaviour.started = true;

                behaviour.Send("Update");
            }

            foreach (Component component in All<Component>())
                component.Tick(length);

            List<Collider> colliders = All<Collider>();

            foreach (Collider a in colliders)
                foreach (Collider b in colliders.Where(b => b != a && (a.isTrigger || b.isTrigger)))
                {
                    if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius)
                        touching.Remove((a, b));
                    else if (touching.Add((a, b)))
                        a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter", b));
                }
        }

        public static void Run(float seconds, float frame = 0.02f)
        {
            for (int i = 0; i < System.Math.Round(seconds / frame); i++)
                Frame(frame);
        }

        internal static List<T> All<T>() => scene.SelectMany(o => o.components).OfType<T>().ToList();

        internal static void Awake(List<GameObject> objects) => objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList().ForEach(b => b.Send("Awake"));

        internal static void Remove(GameObject gameObject)
        {
            scene.Remove(gameObject);

            gameObject.transform.children.ForEach(c => Remove(c.gameObject));
        }
    }
}
