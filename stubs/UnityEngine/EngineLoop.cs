// Stand-in for the Unity engine (not Unity's code): the player loop that the host program drives
// (Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy, coroutines, Invoke, deferred Destroy)
// and Instantiate's cloning of a GameObject hierarchy with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static int loading;
        static readonly List<GameObject> loaded = new List<GameObject>();

        /// <summary>Runs once a frame after the Updates (tweens of the DOTween stand-in).</summary>
        public static event Action OnFrame;

        /// <summary>The live objects of the loaded scenes (not prefabs, not destroyed).</summary>
        public static IEnumerable<GameObject> Live()
        {
            foreach (var go in objects.ToArray()) if (!go.destroyed && !go.IsPrefab) yield return go;
        }

        internal static void Register(GameObject go) { objects.Add(go); if (loading > 0) loaded.Add(go); }

        /// <summary>Objects made between BeginLoad and EndLoad get Awake/OnEnable only at EndLoad, as a loaded scene or a clone.</summary>
        public static void BeginLoad() { loading++; }
        public static void EndLoad()
        {
            if (--loading > 0) return;
            var list = loaded.ToArray();
            loaded.Clear();
            foreach (var go in list)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Wake(mb);
        }

        /// <summary>Marks a GameObject (and its children) as a prefab asset: no lifecycle, not found by Find.</summary>
        public static void MakePrefab(GameObject go) { go.prefab = true; }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (loading == 0) Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.go.activeInHierarchy) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
        }

        internal static void HierarchyActivation(GameObject go, bool nowActive)
        {
            var list = new List<MonoBehaviour>();
            Gather(go.transform, list);
            foreach (var mb in list)
            {
                if (nowActive) { if (loading == 0 || mb.awoken) Wake(mb); }
                else
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    foreach (var co in mb.coroutines) co.done = true;
                }
            }
        }
        static void Gather(Transform t, List<MonoBehaviour> list)
        {
            if (!t.gameObject.active) return;
            foreach (var c in t.gameObject.components) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            foreach (var child in t.children) Gather(child, list);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (mb.enabled) { if (loading == 0 || mb.awoken) Wake(mb); }
            else if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (cand.Name == name) { m = cand; break; }
                methods[(type, name)] = m;
            }
            return m;
        }
        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(mb, m.GetParameters().Length == args.Length ? args : new object[m.GetParameters().Length]);
                if (result is IEnumerator e) mb.StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        /// <summary>One frame of the player loop: Start, Update, coroutines, Invoke, tweens, LateUpdate, deferred destroys.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.Process();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in behaviours.ToArray()) if (mb.started && Running(mb)) Call(mb, "Update");
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy)
                {
                    foreach (var co in mb.coroutines.ToArray()) co.Step();
                    mb.coroutines.RemoveAll(c => c.done);
                }
            foreach (var inv in invokes.ToArray())
                if (Time.time >= inv.at)
                {
                    invokes.Remove(inv);
                    if (!inv.mb.destroyed) Call(inv.mb, inv.method);
                }
            OnFrame?.Invoke();
            foreach (var mb in behaviours.ToArray()) if (mb.started && Running(mb)) Call(mb, "LateUpdate");
            GUI.buttons.Clear();
            // OnGUI runs once a frame here; Unity can call it several times a frame, once for each
            // GUI event.
            foreach (var mb in behaviours.ToArray()) if (mb.started && Running(mb)) Call(mb, "OnGUI");
            foreach (var d in toDestroy.ToArray())
                if (Time.time >= d.Value) { toDestroy.Remove(d); DestroyNow(d.Key); }
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(o => o.destroyed);
            Input.EndFrame();
            PlayerPrefs.Flush();
        }
        static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.go.activeInHierarchy; }

        /// <summary>OnApplicationFocus (and OnApplicationPause) to every live behaviour, as when the app leaves or returns.</summary>
        public static void ApplicationFocus(bool focus)
        {
            foreach (var mb in behaviours.ToArray())
                if (Running(mb)) { Call(mb, "OnApplicationFocus", focus); Call(mb, "OnApplicationPause", !focus); }
        }

        /// <summary>Destroys every object, as when the process ends; used between tests.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); toDestroy.Clear(); invokes.Clear(); loaded.Clear(); loading = 0;
            OnFrame = null;
            Time.Reset();
        }

        internal static void ScheduleDestroy(Object obj, float t) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses this
                // and logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.destroyed)
            {
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                foreach (var co in mb.coroutines) co.done = true;
            }
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) { invokes.Add((mb, method, Time.time + time)); }
        internal static void CancelInvokes(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.mb == mb && (method == null || i.method == method)); }
    }

    static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map;
            return Clone(original, parent, out map);
        }

        internal static GameObject Clone(GameObject original, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            EngineLoop.BeginLoad();
            GameObject root;
            try
            {
                root = Copy(original, map);
                root.name = original.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                root.transform.SetParent(parent, false);
            }
            finally { EngineLoop.EndLoad(); }
            return root;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            bool rect = original.transform is RectTransform;
            var go = rect ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            go.tag = original.tag; go.layer = original.layer; go.active = original.active;
            map[original] = go;
            var st = original.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr) { dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; }
            map[st] = dt;
            foreach (var c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in st.children)
            {
                var cc = Copy(child.gameObject, map);
                cc.transform.parent_ = dt;
                dt.children.Add(cc.transform);
            }
            foreach (var c in go.components) if (!(c is Transform)) EngineLoop.ComponentAdded(c);
            return go;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) { Object m; return map != null && map.TryGetValue(o, out m) ? m : o; }
            if (value is Array a && !(value is string))
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var x in list) copy.Add(Map(x, map));
                return copy;
            }
            // Any other value, such as a class instance, a dictionary or a delegate in a public
            // field, is assigned as it is, so original and clone share it; Unity's Instantiate
            // copies serializable classes by value and does not carry over fields it cannot
            // serialize.
            return value;
        }
    }
}
