// Stand-in for Firebase Realtime Database (Firebase.Database), not Firebase's code: a small working replacement for the
// game's cloud database. The tree is JSON kept in one file on this machine (FirebaseDatabase.path; the host's --cloud FILE),
// read and updated by path; every call completes at once. Values come back as Firebase gives them: objects as
// Dictionary<string, object>, whole numbers as long, other numbers as double, and string, bool; an empty tree or object as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        /// <summary>The file holding the tree.</summary>
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sailorcats", "cloud.json");

        public static FirebaseDatabase DefaultInstance { get { return new FirebaseDatabase(); } }
        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

        internal static Dictionary<string, object> Read()
        {
            if (!File.Exists(path)) return new Dictionary<string, object>();
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                return (Dictionary<string, object>)FromJson(doc.RootElement) ?? new Dictionary<string, object>();
        }

        internal static void Write(Dictionary<string, object> tree)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(tree, new JsonSerializerOptions { WriteIndented = true }));
        }

        static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var node = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) node[p.Name] = FromJson(p.Value);
                    return node;
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class DataSnapshot
    {
        public object Value { get; private set; }
        public bool Exists { get { return Value != null; } }
        internal DataSnapshot(object value) { Value = value; }
    }

    public class DatabaseReference
    {
        readonly string[] at;
        internal DatabaseReference(string[] at) { this.at = at; }

        public DatabaseReference Child(string pathString)
        {
            var p = new List<string>(at);
            p.AddRange(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries));
            return new DatabaseReference(p.ToArray());
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            try
            {
                object node = FirebaseDatabase.Read();
                foreach (var k in at)
                {
                    var d = node as Dictionary<string, object>;
                    node = d != null && d.ContainsKey(k) ? d[k] : null;
                }
                return Task.FromResult(new DataSnapshot(node is Dictionary<string, object> o && o.Count == 0 ? null : node));
            }
            catch (Exception e) { return Task.FromException<DataSnapshot>(e); }
        }

        /// <summary>Writes each "relative/path" -> value of the batch at once, keeping the rest of the tree.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            try
            {
                var tree = FirebaseDatabase.Read();
                foreach (var item in update)
                {
                    var keys = Child(item.Key).at;
                    var node = tree;
                    for (int i = 0; i < keys.Length - 1; i++)
                    {
                        if (!(node.ContainsKey(keys[i]) && node[keys[i]] is Dictionary<string, object>)) node[keys[i]] = new Dictionary<string, object>();
                        node = (Dictionary<string, object>)node[keys[i]];
                    }
                    // A null value is stored as a JSON null here, whereas Firebase deletes that
                    // child. Reads of it still give a null snapshot.
                    node[keys[keys.Length - 1]] = item.Value;
                }
                FirebaseDatabase.Write(tree);
                return Task.CompletedTask;
            }
            catch (Exception e) { return Task.FromException(e); }
        }
    }
}
