// Stand-in for NGUI: EventDelegate, a call kept in NGUI's event lists (onClick, onChange, onFinished...):
// either a Callback delegate or a target MonoBehaviour and the name of one of its methods without parameters
// (or, as a prefab sets it, with one GameObject or component parameter and the object to pass).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    [SerializeField] private UnityEngine.Object mParameter;

    public bool oneShot = false;

    // A lambda or a delegate whose target is not a MonoBehaviour is kept as it is (NGUI's "raw delegate").
    [NonSerialized] private Callback mCachedCallback;
    [NonSerialized] private bool mRawDelegate;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        Set(call);
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        Set(target, methodName);
    }

    // A call that a prefab's view sets up (see PrefabView).
    internal EventDelegate(MonoBehaviour target, string methodName, UnityEngine.Object parameter)
    {
        Set(target, methodName);
        mParameter = parameter;
    }

    public bool isValid
    {
        get { return (mRawDelegate && mCachedCallback != null) || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    private void Set(Callback call)
    {
        mCachedCallback = null;
        mRawDelegate = false;
        mTarget = null;
        mMethodName = null;
        if (call == null)
        {
            return;
        }
        MonoBehaviour mb = call.Target as MonoBehaviour;
        if (ReferenceEquals(mb, null))
        {
            mRawDelegate = true;
            mCachedCallback = call;
        }
        else
        {
            // Kept by target and name, as NGUI does, so that a clone calls its own copy of the target.
            mTarget = mb;
            mMethodName = call.Method.Name;
            mCachedCallback = call;
        }
    }

    private void Set(MonoBehaviour target, string methodName)
    {
        mRawDelegate = false;
        mCachedCallback = null;
        mTarget = target;
        mMethodName = methodName;
    }

    private Callback Cache()
    {
        if (mRawDelegate)
        {
            return mCachedCallback;
        }
        if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName))
        {
            return null;
        }
        if (mCachedCallback != null && ReferenceEquals(mCachedCallback.Target, mTarget) && mCachedCallback.Method.Name == mMethodName)
        {
            return mCachedCallback;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = mTarget.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            if (!ReferenceEquals(mParameter, null))
            {
                MethodInfo withParameter = t.GetMethod(mMethodName, flags, null, new[] { mParameter.GetType() }, null);
                if (withParameter != null)
                {
                    MonoBehaviour target = mTarget;
                    UnityEngine.Object parameter = mParameter;
                    return () =>
                    {
                        try
                        {
                            withParameter.Invoke(target, new object[] { parameter });
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    };
                }
                continue;
            }
            MethodInfo method = t.GetMethod(mMethodName, flags, null, Type.EmptyTypes, null);
            if (method != null && method.ReturnType == typeof(void))
            {
                mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
                return mCachedCallback;
            }
        }
        Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
        return null;
    }

    // Runs the call; false if there was nothing to call (no delegate, or the target is destroyed).
    public bool Execute()
    {
        if (!mRawDelegate && mTarget == null)
        {
            return false;
        }
        Callback call = Cache();
        if (call == null)
        {
            return false;
        }
        call();
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return !isValid;
        }
        Callback callback = obj as Callback;
        if (callback != null)
        {
            if (mRawDelegate)
            {
                return callback.Equals(mCachedCallback);
            }
            return ReferenceEquals(mTarget, callback.Target) && string.Equals(mMethodName, callback.Method.Name);
        }
        EventDelegate del = obj as EventDelegate;
        if (del != null)
        {
            if (mRawDelegate || del.mRawDelegate)
            {
                return mRawDelegate == del.mRawDelegate && Equals(mCachedCallback, del.mCachedCallback);
            }
            return ReferenceEquals(mTarget, del.mTarget) && string.Equals(mMethodName, del.mMethodName);
        }
        return false;
    }

    public override int GetHashCode()
    {
        return 0;
    }

    public override string ToString()
    {
        if (mRawDelegate)
        {
            return mCachedCallback == null ? "[delegate]" : mCachedCallback.Method.Name;
        }
        return ReferenceEquals(mTarget, null) ? null : mTarget.GetType().Name + "/" + mMethodName;
    }

    // Runs each delegate of the list in turn; one-shot delegates are removed once run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
                if (i >= list.Count)
                {
                    break;
                }
                if (list[i] != del)
                {
                    continue;
                }
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    // Replaces the list's content with the one delegate.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list != null)
        {
            list.Clear();
            list.Add(del);
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    // A delegate equal to one already in the list is not added twice.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Equals(callback))
            {
                return existing;
            }
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        Add(list, ev, ev != null && ev.oneShot);
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null)
        {
            return;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Equals(ev))
            {
                return;
            }
        }
        EventDelegate copy = ev.mRawDelegate ? new EventDelegate(ev.mCachedCallback) : new EventDelegate(ev.mTarget, ev.mMethodName);
        copy.oneShot = oneShot;
        list.Add(copy);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null && list[i].Equals(callback))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null && list[i].Equals(ev))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }
}
