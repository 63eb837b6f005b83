// Stand-in for Unity's PlayerPrefs (kept in PlayerPrefs.json in Application.persistentDataPath),
// JsonUtility (Unity's field rules: public fields and [SerializeField] private ones, no properties)
// and Resources.Load (Resources/<name>.json beside the game's dll, read into a new object).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath
        {
            get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            string path = FilePath;
            if (path == null || !File.Exists(path)) return;
            foreach (JProperty p in JObject.Parse(File.ReadAllText(path)).Properties())
            {
                JToken v = p.Value;
                values[p.Name] = v.Type == JTokenType.Integer ? (object)v.Value<int>() : v.Type == JTokenType.Float ? v.Value<float>() : (object)v.Value<string>();
            }
        }

        public static void Save()
        {
            string path = FilePath;
            if (path != null) File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        /// <summary>
        /// In this stub every set or delete rewrites the whole file at once. Unity keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        static void Set(string key, object value) { values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
                            && !typeof(Object).IsAssignableFrom(f.FieldType))
                            members.Add(f);
                return members;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                JsonObjectContract c = base.CreateObjectContract(type);
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                return c;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        /// <summary>
        /// Any type is accepted here, including MonoBehaviour and ScriptableObject subclasses.
        /// Unity's FromJson rejects those with an ArgumentException.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonConvert.DeserializeObject(json, type, settings);
        }
        public static void FromJsonOverwrite(string json, object target) { JsonConvert.PopulateObject(json, target, settings); }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
    }

    public static class Resources
    {
        /// <summary>Folder the resources are read from (default: Resources beside the game's dll).</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }
        public static Object Load(string name, Type type)
        {
            string path = Path.Combine(Folder, name + ".json");
            if (!File.Exists(path)) return null;
            Object obj = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), obj);
            obj.name = Path.GetFileName(name);
            return obj;
        }
    }
}
