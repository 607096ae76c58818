// Stand-in for the Parse SDK's objects and queries: each class is a local JSON file (an array of objects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public class ParseObject
    {
        readonly Dictionary<string, JsonElement> fields;

        internal ParseObject(Dictionary<string, JsonElement> fields) { this.fields = fields; }

        // The folder of the class files: PARSE_DATA_PATH, else "parse" under persistentDataPath.
        internal static string DataFolder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PARSE_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Application.persistentDataPath, "parse") : path;
            }
        }

        public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }

        public T Get<T>(string key)
        {
            JsonElement value = fields[key];
            if (typeof(T) == typeof(ParseFile)) return (T)(object)new ParseFile(value);
            return value.Deserialize<T>();
        }

        internal JsonElement Field(string key)
        {
            JsonElement value;
            return fields.TryGetValue(key, out value) ? value : default(JsonElement);
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly List<KeyValuePair<string, JsonElement>> equalTo = new List<KeyValuePair<string, JsonElement>>();
        string orderKey;

        internal ParseQuery(string className) { this.className = className; }

        /// <summary>
        /// This stub changes the query in place and returns it, while the Parse SDK's queries are
        /// immutable and each call returns a new one.
        /// </summary>
        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            equalTo.Add(new KeyValuePair<string, JsonElement>(key, JsonSerializer.SerializeToElement(value)));
            return this;
        }

        public ParseQuery<T> OrderBy(string key) { orderKey = key; return this; }

        /// <summary>
        /// The task is already complete when it is returned, because the file is read on the
        /// calling thread rather than over the network.
        /// </summary>
        public Task<IEnumerable<T>> FindAsync()
        {
            try { return Task.FromResult(Find()); }
            catch (Exception e) { return Task.FromException<IEnumerable<T>>(e); }
        }

        IEnumerable<T> Find()
        {
            string file = Path.Combine(ParseObject.DataFolder, className + ".json");
            if (!File.Exists(file)) return new List<T>();
            IEnumerable<ParseObject> rows = JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(File.ReadAllText(file))
                .Select(fields => new ParseObject(fields))
                .Where(row => equalTo.All(w => row.Field(w.Key).ValueKind != JsonValueKind.Undefined && JsonElement.DeepEquals(row.Field(w.Key), w.Value)));
            if (orderKey != null) rows = rows.OrderBy(row => row.Field(orderKey), Comparer<JsonElement>.Create(Compare));
            return rows.Select(row => (T)row).ToList();
        }

        // Numbers by value, anything else by its text; a missing field first.
        static int Compare(JsonElement a, JsonElement b)
        {
            if (a.ValueKind == JsonValueKind.Number && b.ValueKind == JsonValueKind.Number) return a.GetDouble().CompareTo(b.GetDouble());
            if (a.ValueKind == JsonValueKind.Undefined || b.ValueKind == JsonValueKind.Undefined) return (b.ValueKind == JsonValueKind.Undefined).CompareTo(a.ValueKind == JsonValueKind.Undefined);
            return string.CompareOrdinal(a.ToString(), b.ToString());
        }
    }

    // A file field: {"__type":"File","url":"..."} or a plain path; a relative path is under the data folder.
    public class ParseFile
    {
        public Uri Url { get; private set; }

        internal ParseFile(JsonElement value)
        {
            string url = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetProperty("url").GetString();
            Url = new Uri(url.Contains("://") ? url : Path.GetFullPath(Path.Combine(ParseObject.DataFolder, url)));
        }
    }
}
