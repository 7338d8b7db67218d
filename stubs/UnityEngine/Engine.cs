// Stand-in for the Unity engine's player loop: the scene's objects, Awake/Start/Update, keys and time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the loop: it runs frames, presses keys and lists the scene's root objects.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysPressed = new HashSet<KeyCode>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>
        /// The key is down in the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key) => _keysPressed.Add(key);

        public static void RunFrame()
        {
            keysDown.UnionWith(_keysPressed);
            _keysPressed.Clear();
            List<MonoBehaviour> starting;
            while ((starting = _Active().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (var behaviour in starting.Where(_IsLive))
                {
                    behaviour.started = true;
                    _Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in _Active().Where(b => b.started).ToList())
            {
                if (_IsLive(behaviour)) _Call(behaviour, "Update");
            }
            keysDown.Clear();
        }

        /// <summary>
        /// Destroys every object of the scene, so that a new scene can be built.
        /// </summary>
        public static void Clear()
        {
            foreach (var o in Roots) Object.Destroy(o);
        }

        internal static void Enter(GameObject gameObject)
        {
            _Add(gameObject);
            Wake(gameObject);
        }

        private static void _Add(GameObject gameObject)
        {
            gameObject.inScene = true;
            objects.Add(gameObject);
            foreach (Transform child in gameObject.transform) _Add(child.gameObject);
        }

        /// <summary>
        /// Awake, once, for the components of a scene object that is active in the hierarchy.
        /// </summary>
        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.inScene || !gameObject.activeInHierarchy) return;
            foreach (var component in gameObject.components.ToList().Where(c => !c.awoken))
            {
                component.awoken = true;
                _Call(component, "Awake");
            }
            foreach (Transform child in gameObject.transform) Wake(child.gameObject);
        }

        private static IEnumerable<MonoBehaviour> _Active() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());

        private static bool _IsLive(MonoBehaviour behaviour) => behaviour && behaviour.gameObject.activeInHierarchy;

        /// <summary>
        /// As in Unity, an exception from a script is logged and the frame goes on.
        /// </summary>
        private static void _Call(Component component, string method)
        {
            var key = (component.GetType(), method);
            if (!_methods.TryGetValue(key, out var info))
            {
                _methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            try
            {
                info?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public enum KeyCode
    {
        Escape, A, D, R, S, W, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }
}
