// Stand-in for UnityEngine's object model (Object, GameObject, Component, MonoBehaviour, Transform):
// not the engine, only the members that src calls, with Unity's behaviour in its plainest form.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        // A destroyed object, or a component of a destroyed GameObject, equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.Alive;
            bool bNull = ReferenceEquals(b, null) || !b.Alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // A component can't be cloned here; Unity's Instantiate also accepts a component and
            // returns the matching component of the copied GameObject.
            var source = original as GameObject ?? throw new NotSupportedException("only GameObjects are cloned");
            var map = new Dictionary<Object, Object>();
            var copy = Engine.CloneHierarchy(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Engine.CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }

        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        // A template that the scene holds (a prefab): no Start or Update, and no query sees it.
        internal readonly bool prefab;

        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool InScene => !destroyed && !transform.root.gameObject.prefab;

        public T AddComponent<T>() where T : Component, new()
        {
            return (T) AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component) Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            // Destroyed components stay in the list, so this can return a dead one that equals
            // null even when a live one of the same type follows; Unity removes destroyed
            // components.
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object uses gives an empty array here, while Unity throws for a tag
            // that is not defined.
            return Engine.Objects.Where(o => o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override bool Alive => !destroyed && gameObject.Alive;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invoke
            {
                behaviour = this, method = methodName, due = Time.realtimeSinceStartup + time, rate = repeatRate
            });
        }
    }

    public class Transform : Component
    {
        internal Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Transform root => parent == null ? this : parent.root;

        // A child keeps its offset from its parent, so moving the parent moves the child.
        public Vector3 position
        {
            get => ReferenceEquals(parent, null) ? localPosition : parent.position + localPosition;
            set => localPosition = ReferenceEquals(parent, null) ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            parent = newParent;
            newParent.children.Add(this);
            position = world;
        }
    }
}
