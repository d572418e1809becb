// Stand-in for UnityEngine: MonoBehaviour, the base of the game's scripts. Its messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, ...) are found by name and called by LifeCycle/EngineLoop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enableSent;
        internal bool started;

        public MonoBehaviour()
        {
            EngineLoop.RegisterBehaviour(this);
        }

        // The game object became active in the hierarchy, or this was added to an active one.
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                LifeCycle.Send(this, LifeCycle.For(GetType()).Awake);
            }
            if (!enableSent && isActiveAndEnabled)
            {
                enableSent = true;
                LifeCycle.Send(this, LifeCycle.For(GetType()).OnEnable);
            }
        }

        internal void Deactivate()
        {
            if (enableSent)
            {
                enableSent = false;
                LifeCycle.Send(this, LifeCycle.For(GetType()).OnDisable);
            }
            EngineLoop.StopCoroutines(this, null);
        }

        internal override void OnEnabledChanged()
        {
            if (destroyed || ReferenceEquals(m_GameObject, null) || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (enabled)
            {
                Activate();
            }
            else if (enableSent)
            {
                enableSent = false;
                LifeCycle.Send(this, LifeCycle.For(GetType()).OnDisable);
            }
        }

        // Runs the routine at once up to its first yield; the frame loop steps it from then on.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return StartCoroutineNamed(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = LifeCycle.FindMessage(GetType(), methodName, value);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return StartCoroutineNamed((IEnumerator)method.Invoke(this, args), methodName);
        }

        private Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (destroyed || ReferenceEquals(m_GameObject, null) || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, c => c.root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, null);
        }

        // Calls the named method once Time.time has advanced by the given seconds.
        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time);
        }
    }
}
