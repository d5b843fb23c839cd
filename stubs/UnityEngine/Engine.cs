// Stand-in for the Unity engine (not Unity itself): the player loop the host drives. Engine.Frame
// runs one frame: time, input, finished loads, Start/Update, coroutines, await continuations,
// animators, then a requested scene load.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<GameObject> live = new List<GameObject>();
        internal static IEnumerable<GameObject> liveObjects => live.ToArray();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        public static readonly FrameContext context = new FrameContext();

        /// <summary>The scene that LoadScene builds under this name.</summary>
        public static void RegisterScene(string sceneName, System.Action build) => scenes[sceneName] = build;

        public static string activeScene { get; private set; }

        /// <summary>Puts a host-built root into the running scene: Awake and OnEnable run now.</summary>
        public static GameObject AddToScene(GameObject root)
        {
            MakeLive(root);
            return root;
        }

        /// <summary>Runs one frame of deltaTime seconds on this thread.</summary>
        public static void Frame(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance(deltaTime);
            Input.BeginFrame();
            Rewired.ReInput.BeginFrame();
            AddressableAssets.Addressables.CompletePending();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started) { b.started = true; Send(b, "Start"); }
                if (b.isActiveAndEnabled) Send(b, "Update");
            }
            behaviours.RemoveAll(b => b.destroyed);
            RunCoroutines();
            context.Pump();
            foreach (Animator a in behaviours.OfType<Animator>().ToArray())
                if (a.isActiveAndEnabled) Guard(() => a.Tick(Time.unscaledDeltaTime));
            if (pendingScene != null) LoadPending();
        }

        /// <summary>Runs frames of deltaTime until done() holds, sleeping sleepMs of real time
        /// between frames so timers can fire; false if maxFrames pass first.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 600, float deltaTime = 1f / 60f, int sleepMs = 0)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame(deltaTime);
                if (sleepMs > 0) Thread.Sleep(sleepMs);
            }
            return done();
        }

        /// <summary>Forgets every object, scene and pending work: a fresh engine, whose frame loop
        /// runs on this thread.</summary>
        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (GameObject go in live.Where(g => g.transform.parent == null).ToArray()) Guard(() => DestroyGameObject(go));
            foreach (GameObject go in live.ToArray()) go.destroyed = true;
            live.Clear(); behaviours.Clear(); coroutines.Clear(); scenes.Clear();
            pendingScene = null; activeScene = null;
            context.Clear();
            Time.Reset(); Input.Reset(); Application.Reset(); Screen.Reset(); Resources.table.Clear();
            UnityEngine.EventSystems.EventSystem.current = null;
            Camera.main = null;
            Rewired.ReInput.Reset();
            AddressableAssets.Addressables.Reset();
        }

        internal static void RequestScene(string sceneName) => pendingScene = sceneName;

        static void LoadPending()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            foreach (GameObject go in live.Where(g => g.transform.parent == null && !g.persistent).ToArray())
                DestroyGameObject(go);
            activeScene = sceneName;
            Console.WriteLine("[LoadScene] " + sceneName);
            if (scenes.TryGetValue(sceneName, out System.Action build)) Guard(build);
            else Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        }

        internal static void MakeLive(GameObject root)
        {
            foreach (GameObject go in root.Hierarchy())
                if (!go.isLive) { go.isLive = true; live.Add(go); }
            Refresh(root);
        }

        /// <summary>Brings each behaviour under root in line with its object's active state: Awake
        /// once, then OnEnable or OnDisable when that state changes.</summary>
        internal static void Refresh(GameObject root)
        {
            if (!root.isLive) return;
            foreach (GameObject go in root.Hierarchy().ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed || go.destroyed) continue;
                    if (!b.awoken && go.activeInHierarchy)
                    {
                        b.awoken = true;
                        behaviours.Add(b);
                        Send(b, "Awake");
                    }
                    bool on = b.awoken && !b.destroyed && !go.destroyed && go.activeInHierarchy && b.enabled;
                    if (on && !b.enabledState) { b.enabledState = true; Send(b, "OnEnable"); }
                    else if (!on && b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
                }
            }
        }

        internal static void DestroyGameObject(GameObject root)
        {
            if (root.destroyed) return;
            GameObject[] all = root.Hierarchy().ToArray();
            foreach (GameObject go in all)
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
                    if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
                    c.destroyed = true;
                }
                go.destroyed = true;
                live.Remove(go);
            }
            root.transform.parent?.children.Remove(root.transform);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        /// <summary>Calls a parameterless message method by name, whatever its access, catching and
        /// logging what it throws. False when the component has no such method.</summary>
        internal static bool Send(Component target, string method)
        {
            MethodInfo info = FindMessage(target.GetType(), method);
            if (info == null) return false;
            Guard(() => info.Invoke(target, null));
            return true;
        }

        static MethodInfo FindMessage(Type type, string method)
        {
            if (messages.TryGetValue((type, method), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, method)] = found;
        }

        /// <summary>Runs host-side work as Unity does: an exception is logged, and the frame goes on.</summary>
        public static void Guard(System.Action work)
        {
            try { work(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { Debug.LogException(e.InnerException); }
            catch (System.Exception e) { Debug.LogException(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (Step(co)) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => c.owner == owner);

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == null || !co.owner.isActiveAndEnabled || !Step(co)) coroutines.Remove(co);
        }

        /// <summary>Advances a coroutine to its next yield; a yielded IEnumerator runs nested.
        /// False once it has finished or thrown.</summary>
        static bool Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogException(e); return false; }
                if (!more) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                return true;
            }
            return false;
        }
    }

    /// <summary>Brings await continuations back to the frame loop's thread, between frames.</summary>
    public sealed class FrameContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the work queued before this call; work it queues waits for the next pump.</summary>
        public void Pump()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                Engine.Guard(() => item.Item1(item.Item2));
        }

        internal void Clear() { while (queue.TryDequeue(out _)) { } }
    }
}
