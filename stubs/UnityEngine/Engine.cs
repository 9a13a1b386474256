// Stand-in for the Unity player loop and scene handling: the host side that the example drives
// (register a scene, load it, run a frame, list what is in the scene). Not part of Unity's API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invoke
        {
            public MonoBehaviour behaviour;
            public string method;
            public float due;
            public float rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static string pendingScene;
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string SceneName { get; private set; }

        public static bool QuitRequested { get; set; }

        /// <summary>The live objects of the scene, prefabs left out.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => o.InScene).ToList();

        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        /// <summary>Replaces the scene at once: every object of the current one is destroyed first.</summary>
        public static void LoadScene(string name)
        {
            if (!Scenes.TryGetValue(name, out var build))
            {
                Debug.Log("Error: scene '" + name + "' has no builder and can't be loaded");
                return;
            }
            destroyQueue.AddRange(Objects.Where(o => ReferenceEquals(o.transform.parent, null)));
            ApplyDestroys();
            objects.Clear();
            invokes.Clear();
            SceneName = name;
            build();
        }

        /// <summary>One frame: Start, FixedUpdate, Update, due invokes, destroys, then a scene load.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            // FixedUpdate runs exactly once per frame with the frame's deltaTime, while Unity runs
            // it on its own fixed step, zero or more times per frame. Awake and LateUpdate are
            // never called here.
            var behaviours = Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            behaviours.ForEach(b => Call(b, "FixedUpdate"));
            behaviours.ForEach(b => Call(b, "Update"));
            foreach (var invoke in invokes.ToList())
            {
                if (invoke.behaviour.Alive && invoke.due <= Time.realtimeSinceStartup)
                {
                    invoke.due += invoke.rate;
                    Call(invoke.behaviour, invoke.method);
                }
            }
            invokes.RemoveAll(i => !i.behaviour.Alive);
            ApplyDestroys();
            Input.EndFrame();
            var scene = pendingScene;
            pendingScene = null;
            if (scene != null)
            {
                LoadScene(scene);
            }
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            if (!behaviour.Alive)
            {
                return;
            }
            try
            {
                behaviour.GetType().GetMethod(method, AnyInstance, null, Type.EmptyTypes, null)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a script is logged and the frame goes on.
                Debug.Log(e.InnerException);
            }
        }

        private static void ApplyDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                var gameObject = obj as GameObject;
                if (obj.destroyed || gameObject == null)
                {
                    obj.destroyed = true;
                    continue;
                }
                foreach (var child in gameObject.transform.children)
                {
                    destroyQueue.Add(child.gameObject);
                }
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.started))
                {
                    Call(behaviour, "OnDestroy");
                }
                gameObject.destroyed = true;
                objects.Remove(gameObject);
            }
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) {tag = source.tag, layer = source.layer};
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform);
                childCopy.transform.localPosition = child.localPosition;
            }
            return copy;
        }

        /// <summary>
        /// Copies the fields that Unity serialises (public or [SerializeField]); references into the
        /// original's hierarchy are pointed at the copy's counterparts.
        /// </summary>
        internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var fields = type.GetFields(AnyInstance | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))));
                foreach (var field in fields)
                {
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return !ReferenceEquals(obj, null) && map.TryGetValue(obj, out var counterpart) ? counterpart : obj;
            }
            if (value is Array array)
            {
                // Only arrays get a new instance here; a List or a [Serializable] class in a field
                // stays the same object in the original and the clone, while Unity's Instantiate
                // gives the clone its own copy.
                var copy = (Array) array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
}
