// Stand-in for UnityEngine: the frame loop that Unity's player runs, for the host to drive (not a Unity API).
// One Frame(): Start for behaviours that have not started, Update, coroutines, Invoke calls, LateUpdate,
// the destroys that are due, a pending scene load, then Time advances by FixedStep. The host may touch the screen
// or press the back key for the next frame (Touch, PressBack).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private sealed class PendingDestroy
        {
            public Object target;
            public double dueTime;
        }

        private sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string methodName;
            public double dueTime;
        }

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static int pendingRequests;

        internal static int currentFrame;
        internal static double timeNow;
        internal static bool inFrame;
        internal static string pendingScene;

        // Seconds that one frame adds to Time.time.
        public static float FixedStep { get; set; } = 1f / 60f;

        // Set by Application.Quit().
        public static bool QuitRequested { get; internal set; }

        public static void Frame()
        {
            inFrame = true;
            Input.BeginFrame();
            try
            {
                RunStarts();
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started && b.isActiveAndEnabled)
                    {
                        LifeCycle.Send(b, LifeCycle.For(b.GetType()).Update);
                    }
                }
                StepCoroutines();
                RunInvokes();
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started && b.isActiveAndEnabled)
                    {
                        LifeCycle.Send(b, LifeCycle.For(b.GetType()).LateUpdate);
                    }
                }
                RunDestroys();
                if (pendingScene != null)
                {
                    string scene = pendingScene;
                    pendingScene = null;
                    SceneManager.LoadNow(scene);
                }
                gameObjects.RemoveAll(go => go.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
                currentFrame++;
                timeNow += FixedStep;
            }
            if (Volatile.Read(ref pendingRequests) > 0)
            {
                Thread.Sleep(1);
            }
        }

        // The player touches the screen (mouse button 0 down and up again) during the next frame.
        public static void Touch()
        {
            Input.touchNextFrame = true;
        }

        // The player presses the back key (Escape) during the next frame.
        public static void PressBack()
        {
            Input.backNextFrame = true;
        }

        public static int RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
            return count;
        }

        // Runs frames until the condition holds (checked before each frame) or maxFrames have run.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        // Sends OnApplicationPause(paused) to the behaviours of active game objects.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                MethodInfo method = LifeCycle.For(b.GetType()).OnApplicationPause;
                if (method != null && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    LifeCycle.Call(b, method, new object[] { paused });
                }
            }
        }

        // Sends OnApplicationQuit to the behaviours of active game objects.
        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    LifeCycle.Send(b, LifeCycle.For(b.GetType()).OnApplicationQuit);
                }
            }
        }

        // Destroys every object (with OnDisable/OnDestroy) and sets Time back to zero, for a clean start.
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null))
                {
                    Object.DestroyImmediate(go);
                }
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                Object.DestroyImmediate(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            invokes.Clear();
            pendingScene = null;
            Input.touchNextFrame = false;
            Input.backNextFrame = false;
            Resources.ClearCache();
            currentFrame = 0;
            timeNow = 0;
            QuitRequested = false;
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add(new PendingDestroy { target = target, dueTime = timeNow + Math.Max(0f, delay) });
        }

        internal static void AddInvoke(MonoBehaviour target, string methodName, float delay)
        {
            invokes.Add(new PendingInvoke { target = target, methodName = methodName, dueTime = timeNow + Math.Max(0f, delay) });
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            if (ReferenceEquals(owner, null))
            {
                return;
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && (match == null || match(c)))
                {
                    c.Stop();
                }
            }
        }

        internal static void RequestStarted()
        {
            Interlocked.Increment(ref pendingRequests);
        }

        internal static void RequestEnded()
        {
            Interlocked.Decrement(ref pendingRequests);
        }

        // Start runs before a behaviour's first Update; behaviours made during Start start in the same frame.
        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (!b.started && b.awoken && b.isActiveAndEnabled)
                    {
                        any = true;
                        b.started = true;
                        LifeCycle.Send(b, LifeCycle.For(b.GetType()).Start);
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.finished)
                {
                    continue;
                }
                MonoBehaviour owner = c.owner;
                if (owner.destroyed || ReferenceEquals(owner.gameObject, null) || !owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.IsReady())
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.finished);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke invoke in invokes.ToArray())
            {
                if (invoke.dueTime > timeNow + 1e-6)
                {
                    continue;
                }
                invokes.Remove(invoke);
                if (invoke.target.destroyed)
                {
                    continue;
                }
                MethodInfo method = LifeCycle.FindMethod(invoke.target.GetType(), invoke.methodName, Type.EmptyTypes);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.methodName + " couldn't be called.");
                    continue;
                }
                LifeCycle.Send(invoke.target, method);
            }
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 10 && destroys.Count > 0; pass++)
            {
                PendingDestroy[] due = destroys.FindAll(d => d.dueTime <= timeNow + 1e-6).ToArray();
                if (due.Length == 0)
                {
                    return;
                }
                foreach (PendingDestroy d in due)
                {
                    destroys.Remove(d);
                    Object.DestroyImmediate(d.target);
                }
            }
        }
    }
}
