// Stand-in for Unity's JsonUtility: public and [SerializeField] fields, nested [Serializable] classes, structs and
// lists; no properties. Asset references stay null, but a ScriptableObject field may be written inline with its
// concrete type named ("$type"), or as a Resources path.
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = Activator.CreateInstance(type, true);
            Fill(JObject.Parse(json), ref obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Fill(JObject.Parse(json), ref objectToOverwrite);
        }

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : Write(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);

        private static void Fill(JObject json, ref object target)
        {
            foreach (var f in Clone.SerializedFields(target.GetType()))
            {
                if (!json.TryGetValue(f.Name, out var token)) continue;
                f.SetValue(target, Read(token, f.FieldType, f.GetValue(target)));
            }
        }

        private static object Read(JToken token, Type type, object existing)
        {
            if (token.Type == JTokenType.Null) return type.IsValueType ? existing : null;
            if (type == typeof(string)) return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            if (type.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
            if (type.IsPrimitive) return token.ToObject(type);
            if (typeof(Object).IsAssignableFrom(type)) return ReadAsset(token, type);
            if (type.IsArray)
            {
                var items = ((JArray)token).Select(t => Read(t, type.GetElementType(), null)).ToArray();
                var arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (var i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var t in (JArray)token) list.Add(Read(t, type.GetGenericArguments()[0], null));
                return list;
            }
            var obj = existing ?? Activator.CreateInstance(type, true);
            if (token is JObject o) Fill(o, ref obj);
            return obj;
        }

        private static Object ReadAsset(JToken token, Type type)
        {
            if (token.Type == JTokenType.String) return Resources.Load((string)token, type);
            if (!(token is JObject o) || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            var concrete = type;
            if (o.TryGetValue("$type", out var name))
            {
                concrete = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(t => type.IsAssignableFrom(t) && (t.Name == (string)name || t.FullName == (string)name));
            }
            object so = ScriptableObject.CreateInstance(concrete);
            Fill(o, ref so);
            return (Object)so;
        }

        private static JToken Write(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case string s: return new JValue(s);
                case Enum e: return new JValue(Convert.ToInt64(e));
                // ScriptableObjects are written inline as their fields, even when held in a field,
                // and other engine objects as null, whereas Unity writes a field that refers to an
                // engine object as a reference holding its instanceID.
                case ScriptableObject so when !(value is null): break;
                case Object _: return JValue.CreateNull();
                case IList l: return new JArray(l.Cast<object>().Select(Write));
            }
            if (value.GetType().IsPrimitive) return new JValue(value);
            var obj = new JObject();
            foreach (var f in Clone.SerializedFields(value.GetType()))
            {
                obj[f.Name] = Write(f.GetValue(value));
            }
            return obj;
        }
    }
}
