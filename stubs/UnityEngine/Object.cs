// Stand-in for the Unity engine: objects, components, the scene and Instantiate/Destroy, only as far
// as src/ calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object equals null and tests false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        /// <summary>
        /// Clones the whole hierarchy and its components' serialized fields. A reference to a part of
        /// the original's own hierarchy points at the same part of the clone; any other is kept.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = _Clone(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                 .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        field.SetValue(pair.Value, _Remap(field.GetValue(pair.Key), map));
                    }
                }
            }

            var position = source.transform.position;
            clone.transform.SetParent(parent, false);
            if (worldPositionStays) clone.transform.position = position;
            Engine.Enter(clone);
            return (T)map[original];
        }

        private static GameObject _Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false) { activeSelf = source.activeSelf };
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            clone.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = clone.Add(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                _Clone(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static object _Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (!(value is Object[] list)) return value;
            var copy = Array.CreateInstance(list.GetType().GetElementType(), list.Length);
            for (var i = 0; i < list.Length; i++) copy.SetValue(_Remap(list[i], map), i);
            return copy;
        }

        public static void Destroy(Object o)
        {
            if (!o) return;
            // Destruction takes effect at once, inside this call, and no OnDisable or OnDestroy
            // runs, unlike Unity, which calls those and destroys the object only after the current
            // frame's Update loop.
            o.destroyed = true;
            if (o is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)o;
            foreach (var c in gameObject.components) c.destroyed = true;
            foreach (Transform child in gameObject.transform) Destroy(child.gameObject);
            gameObject.transform.SetParent(null, false);
            Engine.objects.Remove(gameObject);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene) Engine.Enter(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only Awake is run here, for components not yet woken; OnEnable and OnDisable are
            // never called, unlike Unity.
            activeSelf = value;
            Engine.Wake(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component
        {
            // Awake runs at once when the object is active, but OnEnable is never called, unlike
            // Unity.
            var component = Add(typeof(T));
            Engine.Wake(this);
            return (T)component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object { }

    /// <summary>
    /// Positions without rotation or scale: world = parent's world position + local.
    /// </summary>
    public sealed class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        /// <summary>
        /// This is the local rotation whatever the parents are, unlike Unity, where eulerAngles is
        /// the world rotation.
        /// </summary>
        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }

        public int childCount => _children.Count;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        internal void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays) position = world;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }
}
