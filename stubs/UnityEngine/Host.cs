// Stand-in for the Unity engine: the host that runs frames, messages, invokes, coroutines, destroys and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        sealed class Inv { public MonoBehaviour b; public string name; public float due, rate; public bool dead; }
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static bool anyDead;

        // ---- frames ----
        public static void RunFrame(float seconds)
        {
            Time.Advance(seconds);
            RunStarts();
            // No FixedUpdate message is sent in this stub, unlike Unity, which calls FixedUpdate
            // on its fixed physics step.
            Broadcast("Update", true);
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate", true);
            Broadcast("OnGUI", true);
            RunDestroys();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in ActiveBehaviours()) Call(b, "OnApplicationQuit", null);
            QuitRequested = true;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in ActiveBehaviours()) Call(b, "OnApplicationPause", new object[] { paused });
        }

        public static void Reset()
        {
            foreach (GameObject g in Objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            Objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear();
            Errors.Clear();
            QuitRequested = false;
            Time.ResetClock();
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Input.Clear();
            Screen.width = 1280; Screen.height = 720; Screen.dpi = 160;
            SystemInfo.deviceModel = "PC";
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            RenderSettings.Reset();
            Application.Reset();
            Social.Reported.Clear();
            Advertisements.Advertisement.Reset();
            Purchasing.UnityPurchasing.AnswerPaidForTests = false;
            PlayerPrefs.Load();
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy) yield return b;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.destroyed || !b.live || b.started) continue;
                    b.started = true; any = true;
                    Call(b, "Start", null);
                }
                if (!any) break;
            }
        }

        static void Broadcast(string msg, bool startedOnly)
        {
            if (anyDead) { behaviours.RemoveAll(b => b.destroyed); anyDead = false; }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.live && (b.started || !startedOnly)) Call(b, msg, null);
        }

        // ---- reflection messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; if (mi.GetParameters().Length == 0) break; }
                methodCache[key] = m;
                return m;
            }
        }

        // Calls a message if the component has it; exceptions are logged and recorded, like the engine.
        internal static object Call(Object target, string name, object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            return Invoke(target, m, args);
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            int n = m.GetParameters().Length;
            if (n == 0) args = null;
            else if (args == null || args.Length == 0)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        internal static void Report(Exception e)
        {
            lock (Errors) Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void SendMessage(GameObject g, string name)
        {
            if (!g.activeInHierarchy) return;
            bool found = false;
            foreach (Component c in g.components.ToArray())
            {
                MethodInfo m = FindMethod(c.GetType(), name);
                if (m == null) continue;
                found = true;
                Invoke(c, m, null);
            }
            if (!found) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- objects and life cycle ----
        internal static void Register(GameObject g) => Objects.Add(g);

        internal static Component CreateComponent(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        // Brings a behaviour's Awake / OnEnable / OnDisable up to date with its object's state.
        internal static void Sync(Behaviour b)
        {
            if (b.destroyed) return;
            bool act = b.gameObject.activeInHierarchy;
            if (act && !b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Call(b, "Awake", null);
            }
            bool live = act && b.enabled && b.awoken && !b.destroyed;
            if (live == b.live) return;
            b.live = live;
            if (b is MonoBehaviour mb)
            {
                Call(b, live ? "OnEnable" : "OnDisable", null);
                if (!act) StopCoroutines(mb);
            }
        }

        internal static void SyncTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Sync(b);
            foreach (Transform t in g.transform.children.ToArray()) SyncTree(t.gameObject);
        }

        internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, Time.time + t));

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroyQueue.FindAll(d => d.due <= Time.time);
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) if (!d.obj.destroyed) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject g)
            {
                DestroyTree(g);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
            }
            else if (o is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                DestroyComponent(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) DestroyComponent(c);
            foreach (Transform t in g.transform.children.ToArray()) DestroyTree(t.gameObject);
            g.destroyed = true;
            Objects.Remove(g);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b.live) { b.live = false; Call(b, "OnDisable", null); }
                if (b.awoken) Call(b, "OnDestroy", null);
                CancelInvoke(b, null);
                StopCoroutines(b);
                anyDead = true;
            }
            c.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            foreach (var kv in map)
                if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            SyncTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
            g.activeSelfFlag = s.activeSelfFlag;
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (Component c in s.components)
                if (!(c is Transform)) map[c] = CreateComponent(g, c.GetType());
            foreach (Transform ch in s.transform.children)
            {
                GameObject cg = CloneTree(ch.gameObject, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var l)) return l;
            l = new List<FieldInfo>();
            // Every instance field is copied, including private fields without SerializeField,
            // unlike Unity's Instantiate, which copies serialized fields only and leaves the rest
            // as the new component's constructor sets them.
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NoCopyAttribute))) l.Add(f);
            return fieldCache[type] = l;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                if (TryCopy(f.GetValue(src), map, out object v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Element(a.GetValue(i), map), i);
                result = na; return true;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) nl.Add(Element(e, map));
                result = nl; return true;
            }
            // A field holding any other reference type keeps the clone's own initial value in this
            // stub, whereas Unity deep-copies instances of serializable classes.
            return false;
        }
        static object Element(object e, Dictionary<Object, Object> map) => TryCopy(e, map, out object r) ? r : e;

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
        {
            if (FindMethod(b.GetType(), name) == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Inv { b = b, name = name, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour b, string name)
        {
            foreach (Inv i in invokes) if (i.b == (object)b && (name == null || i.name == name)) i.dead = true;
            invokes.RemoveAll(i => i.dead);
        }

        // Fires every due invoke in order of due time (ties in the order they were made).
        static void RunInvokes()
        {
            if (Time.timeScale == 0) return;
            for (int guard = 0; guard < 100000; guard++)
            {
                Inv next = null;
                foreach (Inv i in invokes)
                    if (!i.dead && i.due <= Time.time && (next == null || i.due < next.due)) next = i;
                if (next == null) break;
                if (next.b.destroyed) { next.dead = true; continue; }
                if (next.rate > 0) next.due += next.rate; else next.dead = true;
                Call(next.b, next.name, null);
            }
            invokes.RemoveAll(i => i.dead);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            var c = new Coroutine { owner = b, routine = routine };
            if (routine == null) { c.done = true; return c; }
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)b) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            // The value the routine yields is never read, so a WaitForSeconds or a nested
            // coroutine resumes on the very next frame, unlike Unity, which waits for it.
            try { c.done = !c.routine.MoveNext(); }
            catch (Exception e) { Report(e); c.done = true; }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.lastFrame == Time.frameCount) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        /// <summary>
        /// No smoothing is done: this is the last frame's deltaTime, unlike Unity, which averages
        /// over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        static float scale = 1f;
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds * scale;
            time += deltaTime;
            // This clock grows only by the seconds handed to RunFrame, unlike Unity, where
            // realtimeSinceStartup follows the real clock.
            realtimeSinceStartup += seconds;
        }

        internal static void ResetClock()
        {
            deltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0; scale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }
}
