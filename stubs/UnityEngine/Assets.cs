// Stand-in for the Unity engine: Resources.Load, assets, audio and UI. A prefab or ScriptableObject is a
// JSON file of its fields by name under Resources/; a layout is a CSV file. Clips, textures and
// materials are blank placeholders named after their asset, and the speakers are the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> _loaded = new Dictionary<(Type, string), Object>();
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            IncludeFields = true, Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// Loads the path as a GameObject only, unlike Unity's untyped Resources.Load, which loads
        /// an asset of any type.
        /// </summary>
        public static Object Load(string path) => Load<GameObject>(path);

        public static T Load<T>(string path) where T : Object => (T)_Load(path, typeof(T));

        /// <summary>
        /// An asset that has no file under Resources/ loads as null, as in Unity.
        /// </summary>
        private static Object _Load(string path, Type type)
        {
            if (_loaded.TryGetValue((type, path), out var asset)) return asset;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (type == typeof(TextAsset))
            {
                // A TextAsset is read here only from a .csv file, while Unity also loads text
                // files such as .txt or .json as a TextAsset.
                if (!File.Exists(file + ".csv")) return null;
                asset = new TextAsset { text = File.ReadAllText(file + ".csv") };
            }
            else if (type == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return null;
                var json = JsonDocument.Parse(File.ReadAllText(file + ".json")).RootElement;
                var fields = new List<(object, JsonElement)>();
                asset = type == typeof(GameObject) ? _Build(json, null, fields) : (Object)Activator.CreateInstance(type);
                if (asset is ScriptableObject) fields.Add((asset, json));
                foreach (var (target, values) in fields) _Fill(target, values, asset as GameObject);
            }
            else
            {
                // Any other asset type, such as AudioClip or Texture, comes back as a new blank
                // object whether or not a file exists, unlike Unity, which gives null for a path
                // with no asset.
                asset = (Object)Activator.CreateInstance(type);
            }
            asset.name ??= Path.GetFileName(path);
            return _loaded[(type, path)] = asset;
        }

        private static GameObject _Build(JsonElement json, Transform parent, List<(object, JsonElement)> fields)
        {
            var gameObject = new GameObject(json.TryGetProperty("name", out var name) ? name.GetString() : null, false);
            if (json.TryGetProperty("active", out var active)) gameObject.activeSelf = active.GetBoolean();
            if (json.TryGetProperty("position", out var position)) gameObject.transform.localPosition = position.Deserialize<Vector3>(_options);
            if (json.TryGetProperty("scale", out var scale)) gameObject.transform.localScale = scale.Deserialize<Vector3>(_options);
            gameObject.transform.SetParent(parent, false);
            if (json.TryGetProperty("components", out var components))
            {
                foreach (var component in components.EnumerateObject())
                {
                    fields.Add((gameObject.Add(_FindType(component.Name)), component.Value));
                }
            }
            if (json.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray()) _Build(child, gameObject.transform, fields);
            }
            return gameObject;
        }

        private static Type _FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                .SelectMany(a => a.GetTypes())
                .First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));

        private static void _Fill(object target, JsonElement values, GameObject root)
        {
            foreach (var value in values.EnumerateObject())
            {
                // A private field is found on the type that declares it.
                FieldInfo field = null;
                for (var type = target.GetType(); field == null; type = type.BaseType)
                {
                    field = type.GetField(value.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                field.SetValue(target, _Value(value.Value, field.FieldType, root));
            }
        }

        /// <summary>
        /// A GameObject or component names a child of the prefab by its path ("" is the root) or,
        /// as {"resource": path}, another resource; any other asset names its resource by path.
        /// </summary>
        private static object _Value(JsonElement json, Type type, GameObject root)
        {
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var items = json.EnumerateArray().Select(item => _Value(item, type.GetElementType(), root)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (!typeof(Object).IsAssignableFrom(type)) return json.Deserialize(type, _options);
            if (json.ValueKind == JsonValueKind.Object) return _Load(json.GetProperty("resource").GetString(), type);
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return _Load(json.GetString(), type);
            var gameObject = root;
            foreach (var name in json.GetString().Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                gameObject = gameObject.transform.Cast<Transform>().First(t => t.gameObject.name == name).gameObject;
            }
            return type == typeof(GameObject) ? gameObject : gameObject.GetComponent(type);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// These only print a line naming the clip; no sound is played and no playback state is
        /// kept, unlike Unity's AudioSource.
        /// </summary>
        public void Play() => _Say("plays");
        public void Stop() => _Say("stops");
        public void Pause() => _Say("pauses");
        public void UnPause() => _Say("resumes");

        private void _Say(string what) => Console.WriteLine($"[audio] {what} {clip?.name}");
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Color color;
    }
}
