// Plain stand-in for part of Unity's engine: PlayerPrefs (kept in prefs.json under
// persistentDataPath), Resources.Load from dataPath/Resources, TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Ints and strings; loaded from persistentDataPath/prefs.json on first use, written by Save.
    /// Safe to use from worker threads.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Unity's PlayerPrefs throws when called off the main thread and also keeps floats through
        /// GetFloat and SetFloat; this stub locks every call on this gate and keeps only ints and
        /// strings.
        /// </summary>
        private static readonly object gate = new object();
        private static Store store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "prefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        internal static void DropCache()
        {
            lock (gate)
            {
                store = null;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate)
            {
                int value;
                return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (gate)
            {
                Data.strings.Remove(key);
                Data.ints[key] = value;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (gate)
            {
                string value;
                return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Data.ints.Remove(key);
                Data.strings[key] = value;
            }
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Data.ints.Remove(key);
                Data.strings.Remove(key);
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
            }
        }
    }

    /// <summary>
    /// Loads from dataPath/Resources: NAME.txt or NAME.bytes as a TextAsset, NAME.json as the
    /// ScriptableObject asked for (else a TextAsset), NAME.png or NAME.jpg as a blank Sprite (or a
    /// Texture2D when that is asked for). An unknown name or another type gives null.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] extensions = { ".txt", ".bytes", ".json", ".png", ".jpg" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string basePath = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
            foreach (var extension in extensions)
            {
                string file = basePath + extension;
                if (File.Exists(file))
                {
                    Object asset = Read(file, extension, systemTypeInstance);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
                }
            }
            return null;
        }

        private static Object Read(string file, string extension, Type type)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (extension == ".json" && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = ScriptableObject.CreateInstance(type);
                JsonConvert.PopulateObject(File.ReadAllText(file), asset, Serialization.JsonSettings);
                return asset;
            }
            if (extension == ".png" || extension == ".jpg")
            {
                // As in the engine, only a load that asks for a Sprite gets one; any other gets the
                // texture.
                var texture = new Texture2D(bytes);
                if (type != typeof(Sprite))
                {
                    return texture;
                }
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            return new TextAsset(bytes);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes { get { return data; } }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // Only the constructor runs here; Unity's CreateInstance also sends Awake and OnEnable
            // to the new asset.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
