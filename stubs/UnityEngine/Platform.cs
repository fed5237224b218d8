// Stand-in for the Unity engine: the device (settings from the environment), PlayerPrefs kept in
// a file under persistentDataPath, JsonUtility with Unity's rules, and Debug to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class SystemInfo
    {
        /// <summary>Setting DEVICE_ID.</summary>
        public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("DEVICE_ID") ?? "device-1";
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool quitRequested;

        /// <summary>Setting SAVE_DIR; by default save/DEVICE_ID under the working folder.</summary>
        public static string persistentDataPath = Environment.GetEnvironmentVariable("SAVE_DIR")
            ?? Path.Combine(Environment.CurrentDirectory, "save", SystemInfo.deviceUniqueIdentifier);

        /// <summary>Setting INTERNET: "0" means no connection.</summary>
        public static NetworkReachability internetReachability = Environment.GetEnvironmentVariable("INTERNET") == "0"
            ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only prints the address, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }

        /// <summary>
        /// Only sets quitRequested and the program keeps running, where a Unity player closes.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine(exception); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        /// <summary>
        /// Every value is kept as text here, so GetInt on a key written by SetString with digits
        /// gives that number. Unity keeps ints and strings apart and returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        /// <summary>Forgets what is in memory, so the next read comes from the file (a new start).</summary>
        public static void Reload() { values = null; }
    }

    /// <summary>
    /// Unity's rules: public and [SerializeField] fields of [Serializable] types, no properties,
    /// objects made without running their constructor.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityContract() };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && Serializable(f.FieldType))
                            members.Add(f);
                return members;
            }

            static bool Serializable(Type t)
            {
                if (t.IsArray) return Serializable(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsSerializable || t.Namespace == "UnityEngine" && t.IsValueType;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType) c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                c.OverrideCreator = null;
                c.CreatorParameters.Clear();
                return c;
            }
        }
    }
}
