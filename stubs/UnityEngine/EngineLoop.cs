// Stand-in for the Unity engine's player loop, which host/ and the tests drive: one Frame() call runs
// one frame (Start, input, Update, invokes, coroutines, trigger contacts, destroys, a scene load).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Game time that one frame advances; the host sets it.</summary>
        public static float frameTime = 1f / 60f;
        /// <summary>Every line printed (debug output, scene loads, stand-ins' records), for the tests.</summary>
        public static readonly List<string> log = new List<string>();
        /// <summary>Exceptions that scripts threw; the engine logs them and goes on.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static bool building;
        internal static string pendingScene;
        internal static string activeScene = "";
        internal static double time, levelTime;
        internal static int frameCount;
        internal static bool mouseDown, pointerOverUI;
        internal static KeyCode keyDown;
        static bool nextMouse;
        static KeyCode nextKey;
        static Button nextClick;

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float repeatRate;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Destroys everything, DontDestroyOnLoad objects too, and reads PlayerPrefs anew: a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            contacts.Clear();
            log.Clear();
            exceptions.Clear();
            Application.ClearRenderHandlers();
            time = levelTime = 0;
            frameCount = 0;
            quit = false;
            pendingScene = null;
            activeScene = "";
            nextMouse = false;
            nextKey = KeyCode.None;
            nextClick = null;
            PlayerPrefs.Load();
        }

        /// <summary>Builds the first scene at once, as the engine does at start-up.</summary>
        public static void Boot(string scene)
        {
            Reset();
            LoadPendingScene(scene);
        }

        /// <summary>The live objects, in the order they were made.</summary>
        public static List<GameObject> Objects() { return objects.FindAll(o => !o.destroyed); }

        public static void Tap() { nextMouse = true; }

        public static void Key(KeyCode key) { nextKey = key; }

        /// <summary>A click on a UI button in the next frame: the pointer is over UI, and onClick runs if the Button is enabled.</summary>
        public static void Click(Button button) { nextClick = button; }

        public static void Print(string line)
        {
            Console.WriteLine(line);
            log.Add(line);
        }

        public static void Frame()
        {
            frameCount++;
            time += frameTime;
            levelTime += frameTime;
            mouseDown = nextMouse || nextClick != null;
            pointerOverUI = nextClick != null;
            keyDown = nextKey;
            Button click = nextClick;
            nextMouse = false;
            nextKey = KeyCode.None;
            nextClick = null;

            var snapshot = behaviours.ToArray();
            foreach (MonoBehaviour b in snapshot)
            {
                if (!b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            // As the event system does in its Update: input is handled after this frame's Start pass.
            if (click != null && click.isActiveAndEnabled) Run(() => click.onClick.Invoke());
            foreach (MonoBehaviour b in snapshot)
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, "Update");

            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > time + 1e-9 || !invokes.Contains(i)) continue;
                if (i.repeatRate >= 0f) i.due += i.repeatRate;
                else invokes.Remove(i);
                MethodInfo method = FindMethod(i.owner.GetType(), i.methodName);
                Run(() => method.Invoke(i.owner, null));
            }

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && frameCount >= c.resumeFrame && time + 1e-9 >= c.resumeTime) Step(c);
            coroutines.RemoveAll(c => c.done);

            Contacts();
            Application.Render();

            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            Compact();

            if (pendingScene != null) LoadPendingScene(pendingScene);
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameTime);
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        static void LoadPendingScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in objects)
                if (!go.destroyed && go.transform.root.gameObject.dontDestroy == false) MarkDestroyed(go);
            Compact();
            activeScene = name;
            levelTime = 0;
            Print("Scene: " + name);
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            // Objects made by the scene wake only now, in the order they were made.
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy) WakeObject(go);
        }

        /// <summary>Drops destroyed objects from the registries; their coroutines and invokes went with them.</summary>
        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider col) colliders.Add(col);
        }

        internal static void Wake(GameObject root)
        {
            if (building || !root.activeInHierarchy) return;
            WakeObject(root);
            foreach (Transform child in root.transform.children.ToArray()) Wake(child.gameObject);
        }

        static void WakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && go.activeInHierarchy) WakeBehaviour(mb);
        }

        internal static void WakeBehaviour(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                if (!building) Activate(go);
            }
            else if (wasActive && !now)
            {
                // Coroutines stop when their object goes inactive.
                foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) StopCoroutines(mb);
            }
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!mb.awoken) WakeBehaviour(mb);
                else if (mb.enabled) Send(mb, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (m.GetParameters().Length == 0 || name == "OnTriggerEnter")) { found = m; break; }
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message (Awake, Start, Update...) if the behaviour declares it, private or not.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            // A message method that returns IEnumerator, such as an IEnumerator Start, is only
            // called here and its body never runs, unlike Unity, which starts such a message as a
            // coroutine.
            MethodInfo method = FindMethod(mb.GetType(), message);
            if (method != null) Run(() => method.Invoke(mb, args.Length == 0 ? null : args));
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                exceptions.Add(inner);
                Print(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            Run(() => more = c.routine.MoveNext());
            if (!more || c.done)
            {
                c.done = true;
                return;
            }
            // Any other yielded value, a nested coroutine or WaitForEndOfFrame among them, only
            // resumes the routine next frame here, unlike Unity, which waits for a yielded
            // coroutine to finish first.
            object wait = c.routine.Current;
            c.resumeFrame = frameCount + 1;
            c.resumeTime = 0;
            // WaitForSecondsRealtime waits on the same game clock as WaitForSeconds here, unlike
            // Unity, which counts it in unscaled real time.
            if (wait is WaitForSeconds w) c.resumeTime = time + w.seconds;
            else if (wait is WaitForSecondsRealtime r) c.resumeTime = time + r.seconds;
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            invokes.Add(new Invocation { owner = owner, methodName = methodName, due = time + delay, repeatRate = repeatRate });
        }

        /// <summary>OnTriggerEnter for each pair of enabled colliders whose boxes start to overlap.</summary>
        static void Contacts()
        {
            // Pairs are checked every frame whatever their Rigidbody, and only OnTriggerEnter is
            // sent, unlike Unity, where a trigger contact needs a Rigidbody and a trigger collider
            // and OnTriggerStay and OnTriggerExit follow.
            var live = colliders.FindAll(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (!live[i].Overlaps(live[j])) continue;
                    now.Add((live[i], live[j]));
                    if (contacts.Contains((live[i], live[j]))) continue;
                    Trigger(live[i], live[j]);
                    Trigger(live[j], live[i]);
                }
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Trigger(Collider self, Collider other)
        {
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Send(mb, "OnTriggerEnter", other);
        }

        internal static void QueueDestroy(Object o) { toDestroy.Add(o); }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                Transform parent = go.transform.parentTransform;
                if (!Object.IsNull(parent)) parent.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                invokes.RemoveAll(i => i.owner == (object)c);
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            invokes.RemoveAll(i => i.owner.gameObject == (object)go);
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary>A copy's fields that point into the copied tree point at the copies, as in the engine.</summary>
        internal static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) is Object value && map.TryGetValue(value, out Object copy)) f.SetValue(c, copy);
                }
            }
        }
    }
}
