// Stand-in for UnityEngine: Coroutine and the yield instructions, stepped once a frame by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A yield instruction that holds the coroutine while keepWaiting is true (WWW is one).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal bool finished;

        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private int resumeFrame;
        private float waitStart;
        private float waitSeconds;
        private Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool IsReady()
        {
            // the time waited as the game measures it (Time.time, a float)
            return EngineLoop.currentFrame >= resumeFrame && Time.time - waitStart >= waitSeconds
                && (waitFor == null || waitFor.finished);
        }

        internal void Stop()
        {
            finished = true;
            stack.Clear();
        }

        // Runs until the routine yields something to wait for, or ends. A yielded IEnumerator runs
        // inside this coroutine; when it ends, its caller goes on at once.
        internal void Step()
        {
            while (!finished)
            {
                if (stack.Count == 0)
                {
                    finished = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Stop();
                    return;
                }
                if (finished)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    stack.Push((IEnumerator)current);
                    continue;
                }
                WaitFor(current);
                return;
            }
        }

        private void WaitFor(object instruction)
        {
            // Whatever is yielded waits at least for the next frame.
            resumeFrame = EngineLoop.currentFrame + (EngineLoop.inFrame ? 1 : 0);
            waitStart = Time.time;
            waitSeconds = 0;
            waitFor = null;
            if (instruction is WaitForSeconds)
            {
                waitSeconds = ((WaitForSeconds)instruction).m_Seconds;
            }
            else if (instruction is Coroutine)
            {
                waitFor = (Coroutine)instruction;
            }
        }
    }
}
