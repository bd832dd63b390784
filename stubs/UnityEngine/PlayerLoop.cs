// Stand-in for the Unity engine (UnityEngine): the engine loop. The host (the start, tests) runs frames of a fixed
// simulated delta: Awake, Start, Update, coroutines, then the end of the frame (Destroy, LoadLevel).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float DeltaTime = 1f / 30f;

        // Set by the start: builds the scene with that index (Application.LoadLevel).
        public static Action<int> LevelLoader;

        internal static double time;
        internal static int frameCount;
        internal static readonly List<GameObject> roots = new List<GameObject>();          // in creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int pendingLevel = -1;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static System.Diagnostics.Stopwatch wallClock;
        static double wallStart;
        const double Epsilon = 1e-6;

        // One frame.
        public static void Frame()
        {
            time += DeltaTime;
            frameCount++;
            MonoBehaviour[] snapshot = behaviours.ToArray();

            foreach (MonoBehaviour b in snapshot)
                if (!b.awoken && ActiveInScene(b))
                    CallAwake(b);

            foreach (MonoBehaviour b in snapshot)
                if (b.awoken && !b.started && b.m_Enabled && ActiveInScene(b))
                {
                    b.started = true;
                    MethodInfo m = FindMethod(b.GetType(), "Start");
                    if (m is not null)
                        Call(b, m);
                }

            foreach (MonoBehaviour b in snapshot)
            {
                if (!b.started)
                    continue;
                MethodInfo m = FindMethod(b.GetType(), "Update");
                if (m is not null && b.m_Enabled && ActiveInScene(b))
                    Call(b, m);
            }

            RunCoroutines();
            EndOfFrame();

            if (Environment.GetEnvironmentVariable("LUDO_REALTIME") != "1")
                wallClock = null;   // paced again from when the setting is on
            else
            {
                if (wallClock == null)
                {
                    wallClock = System.Diagnostics.Stopwatch.StartNew();
                    wallStart = time - DeltaTime;
                }
                double ahead = time - wallStart - wallClock.Elapsed.TotalSeconds;
                if (ahead > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        // Frames until that much simulated time has passed.
        public static void Run(float seconds)
        {
            double end = time + seconds;
            while (time + Epsilon < end)
                Frame();
        }

        // The start's prefabs: not part of the scene (no Awake/Start/Update, not found by Find*).
        public static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
        }

        // Scene roots in creation order, DontDestroyOnLoad ones last.
        public static IEnumerable<GameObject> SceneRoots
        {
            get
            {
                List<GameObject> live = roots.Where(g => !g.destroyed && !g.isAsset).ToList();
                return live.Where(g => !g.dontDestroyOnLoad).Concat(live.Where(g => g.dontDestroyOnLoad)).ToList();
            }
        }

        // ---- behaviours ----

        // Active in hierarchy, not destroyed, and under a root that is not an asset.
        internal static bool ActiveInScene(GameObject go)
        {
            if (go.destroyed)
                return false;
            for (Transform t = go.transform; ; t = t.m_Parent)
            {
                if (!t.gameObject.m_Active)
                    return false;
                if (t.m_Parent is null)
                    return !t.gameObject.isAsset;
            }
        }

        static bool ActiveInScene(MonoBehaviour b)
        {
            return !b.destroyed && ActiveInScene(b.m_GameObject);
        }

        static void CallAwake(MonoBehaviour b)
        {
            if (b.awoken)
                return;
            b.awoken = true;
            MethodInfo m = FindMethod(b.GetType(), "Awake");
            if (m is not null)
                Call(b, m);
        }

        // Awake on the subtree's active behaviours not yet awoken (Instantiate, SetActive(true)).
        internal static void AwakeTree(GameObject go)
        {
            List<GameObject> nodes = new List<GameObject>();
            go.CollectNodes(nodes, false);
            List<MonoBehaviour> todo = new List<MonoBehaviour>();
            foreach (GameObject n in nodes)
                foreach (Component c in n.components)
                    if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed)
                        todo.Add(mb);
            foreach (MonoBehaviour mb in todo)
                if (ActiveInScene(mb))
                    CallAwake(mb);
        }

        // A parameterless method by name, any visibility, declared below MonoBehaviour.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            methods[(type, name)] = found;
            return found;
        }

        // Calls a game method; an exception is printed and the loop goes on, as in Unity.
        internal static void Call(MonoBehaviour b, MethodInfo m)
        {
            try
            {
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        // Prints the exception with the game's part of its stack (the engine's reflection frames left out).
        internal static void LogException(Exception e)
        {
            IEnumerable<string> lines = e.ToString().Split('\n')
                .Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("UnityEngine.PlayerLoop."));
            Debug.LogError("Exception: " + string.Join("\n", lines).TrimEnd());
        }

        // ---- coroutines ----

        // Runs the routine to its first yield now; inactive owners can't start one, as in Unity.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Stops the owner's coroutines: by name, or (null) all.
        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines)
            {
                if (!ReferenceEquals(c.owner, owner))
                    continue;
                if (methodName == null || c.methodName == methodName)
                    c.done = true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !c.owner.m_GameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (frameCount >= c.resumeFrame && time + Epsilon >= c.resumeAt)
                    Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Advances the routine to its next yield and notes how long it waits (the game yields WaitForSeconds only).
        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (c.done)
                return;     // it stopped itself
            if (!more)
            {
                c.done = true;
                return;
            }
            c.resumeAt = c.routine.Current is WaitForSeconds w ? time + w.seconds : 0;
            c.resumeFrame = frameCount + 1;
        }

        // ---- end of frame ----

        static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    o.destroyPending = false;
                    if (o is GameObject go)
                        DestroyGameObject(go);
                    else if (o is Component c)
                        DestroyComponent(c, true);
                    else
                        o.destroyed = true;
                }
            }

            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                foreach (GameObject go in roots.ToArray())
                    if (!go.isAsset && !go.dontDestroyOnLoad)
                        DestroyGameObject(go);
                behaviours.RemoveAll(b => b.destroyed);
                LevelLoader?.Invoke(level);
            }

            behaviours.RemoveAll(b => b.destroyed);
        }

        // Now: the subtree, its components (their coroutines stopped), and its place in the parent.
        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyGameObject(child.gameObject);
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c, false);
            Transform p = go.transform.m_Parent;
            if (p is null)
                roots.Remove(go);
            else
                p.children.Remove(go.transform);
            go.transform.destroyed = true;
            go.destroyed = true;
        }

        static void DestroyComponent(Component c, bool detach)
        {
            if (c.destroyed || (c is Transform && detach))
                return;
            if (c is MonoBehaviour mb)
                StopCoroutines(mb, null);
            if (c is Transform)
                return;
            c.destroyed = true;
            if (detach)
                c.m_GameObject.components.Remove(c);
        }
    }
}
