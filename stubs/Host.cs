// Stand-in for the Unity engine: the player loop and the members that only the host uses
// (stepping frames, pressing input, keeping prefabs, registering and loading scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<(GameObject obj, float due)> destroys = new List<(GameObject, float)>();
        static List<(IEnumerator routine, GameObject owner, int frame, float wakeAt)> routines = new List<(IEnumerator, GameObject, int, float)>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly HashSet<object> queued = new HashSet<object>();
        internal static HashSet<object> pressed = new HashSet<object>();
        internal static string sceneToLoad;
        static int frame;

        /// <summary>Every line the engine printed: sounds, animator states, scene loads, logs, the quit.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Quit { get; internal set; }

        internal static void Print(string line)
        {
            Lines.Add(line);
            Console.WriteLine($"[{Time.time:0.00}] {line}");
        }

        public static void Register(string name, Action build) => builders[name] = build;

        public static void Load(string name)
        {
            scene.Clear(); destroys.Clear(); routines.Clear(); Physics.touching.Clear();
            Quit = false; sceneToLoad = null;
            builders[name]();
        }

        /// <summary>Takes the object and its children out of the scene, to be kept as a prefab.</summary>
        public static GameObject KeepAsPrefab(GameObject prefab)
        {
            scene.Remove(prefab);
            foreach (var child in prefab.transform.children) KeepAsPrefab(child.gameObject);
            return prefab;
        }

        /// <summary>Presses a KeyCode, or the mouse button given as an int, for the next frame.</summary>
        public static void Press(object keyOrButton) => queued.Add(keyOrButton);
        public static void Click() => Press(0);

        public static void Step()
        {
            if (sceneToLoad != null) { Print("scene loaded: " + sceneToLoad); Load(sceneToLoad); }
            pressed = new HashSet<object>(queued); queued.Clear();
            var live = Behaviours().ToList();
            foreach (var b in live.Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
            foreach (var b in live.Where(b => b.enabled && b.gameObject.activeInHierarchy)) Send(b, "Update");
            foreach (var r in routines.ToList())
                if (!r.owner.activeInHierarchy) routines.Remove(r);
                else if (frame > r.frame && Time.time + 1e-4f >= r.wakeAt) { routines.Remove(r); Run(r.routine, r.owner); }
            foreach (var b in Behaviours().ToList()) Send(b, "LateUpdate");
            frame++;
            Time.time += Time.deltaTime;
            // This stub runs physics and its collision callbacks here, once per frame after Update
            // and LateUpdate. Unity runs its fixed physics steps before Update, possibly several
            // or none per frame.
            Physics.Step();
            foreach (var a in scene.SelectMany(g => g.components).OfType<AudioSource>().ToList()) a.Tick();
            foreach (var d in destroys.Where(d => d.due <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(d);
                Remove(d.obj);
            }
        }

        static void Remove(GameObject obj)
        {
            obj.destroyed = true;
            scene.Remove(obj);
            obj.transform.parent?.children.Remove(obj.transform);
            foreach (var child in obj.transform.children.ToList()) Remove(child.gameObject);
        }

        static IEnumerable<MonoBehaviour> Behaviours() => scene.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled);

        internal static void Run(IEnumerator routine, GameObject owner)
        {
            try
            {
                // This stub makes any yielded value other than WaitForSeconds wait one frame.
                // Unity resumes after WaitForEndOfFrame later in the same frame, and after
                // WaitForFixedUpdate at the physics step.
                if (routine.MoveNext())
                    routines.Add((routine, owner, frame, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
            }
            catch (Exception e) { Print("Exception: " + e.Message); }
        }

        // Calls the named message on a script, private or not, as Unity does; an exception is printed.
        internal static void Send(Component target, string message, object argument = null)
        {
            var method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try { method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument }); }
            catch (TargetInvocationException e) { Print($"Exception in {target.GetType().Name}.{message}: {e.InnerException.Message}"); }
        }
    }
}
