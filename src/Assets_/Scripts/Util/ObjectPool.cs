/*
 * Reuses GameObjects by keeping inactive clones of a template component on a stack. Create must
 * run first: it sets the parent, name, template and size limits, and it fills the stack. Pop takes
 * an object, growing the pool in fixed steps up to a maximum, then places and activates it. Push
 * deactivates an object and returns it to the stack. ObjectPoolBase carries the IsPooled flag that
 * both sides flip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Melvator.Util
{
	public class ObjectPoolBase : MonoBehaviour
	{
		/// <summary>
		/// True while the object sits in the pool. Pop refuses any object whose flag is false.
		/// </summary>
		public bool IsPooled { get; private set; }

		public void Clear()
		{
			// The flag is set before deactivation. Any component that reacts to the object
			// becoming inactive already sees it as pooled.
			IsPooled = true;

			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Position and rotation are applied while the object is still inactive, so it first
		/// appears at its new place.
		/// </summary>
		public void SettingObject(Vector3 pos, Quaternion rotate)
		{
			gameObject.transform.position = pos;
			gameObject.transform.rotation = rotate;

			IsPooled = false;

			gameObject.SetActive (true);
		}
	}

	public class ObjectPool<T> where T : ObjectPoolBase
	{
		private string Poolobjectname   = null;
		private GameObject Parentobj    = null;
		/// <summary>
		/// Counts objects created by this pool, including the template. Push does not change it.
		/// </summary>
		private int CurAllocSize        = 0;
		private int ExtendAllocsize     = -1;
		private int MaxAllocsize        = -1;
		private bool IsShowHierarchy    = false;
		private readonly Vector3 DEFAULT_POS        = Vector3.zero;
		private readonly Quaternion DEFAULT_ROTATE  = Quaternion.identity;

		private T Orignobj = null;
		private Stack<T> AvailableObjectList = null;

		public ObjectPool()
		{

		}

		/// <summary>
		/// Objects are hidden in the Hierarchy only when isshowhierarchy was false. Each object is
		/// renamed to the pool name and reparented under the pool's parent.
		/// </summary>
		private bool PushAvailableObjectList(T obj)
		{
			if (!IsShowHierarchy)
				obj.gameObject.hideFlags = HideFlags.HideInHierarchy;

			obj.Clear ();

			obj.gameObject.name = Poolobjectname;
			obj.gameObject.transform.parent = Parentobj.transform;
			AvailableObjectList.Push (obj);
			CurAllocSize ++;

			return true;
		}

		private bool AllocPoolMemory(int size)
		{
			// Fails when the size is not positive or Create has not set the template, parent or
			// name.
			if (size <= 0 || null == Orignobj || null == Parentobj || string.IsNullOrEmpty(Poolobjectname))
				return false;

			for (int i = 0; i < size; i ++)
			{
				// Clones that fail the cast to T are skipped and not counted, so fewer than the
				// requested number may be added.
				T work = UnityEngine.Object.Instantiate(Orignobj) as T;
				if (null == work)
					continue;

				PushAvailableObjectList(work);
			}

			return true;
		}

		/// <description>
		/// initsize > 0
		/// allocsize > 0
		/// maxsize   > 0
		/// </description>
		public bool Create(string poolname, GameObject parent, T orignobj, int initsize, int allocsize, int maxsize, bool isshowhierarchy = true)
		{
			if (string.IsNullOrEmpty(poolname) || null == orignobj || null == parent || initsize <= 0 || allocsize <= 0 || maxsize <= 0)
				return false;

			AvailableObjectList = new Stack<T>();
			Parentobj     = parent;
			Poolobjectname= poolname;
			Orignobj      = orignobj;
			ExtendAllocsize = allocsize;
			MaxAllocsize  = maxsize;
			CurAllocSize  = 0;
			IsShowHierarchy = isshowhierarchy;

			// The template itself becomes the first pooled object and is deactivated. For example,
			// an initsize of 3 gives the template plus 2 clones, and CurAllocSize becomes 3.
			PushAvailableObjectList(this.Orignobj);

			// Pushによって１個デフォルトで確保できているためinitsizeから1体分差し引く
			if (initsize > 1)
			{
				bool ret = AllocPoolMemory(initsize - 1);
				if (!ret)
					return false;
			}

			return true;
		}

		public T Pop(Vector3?  pos = null, Quaternion? rotate = null)
		{
			if (null == AvailableObjectList)
				return null;

			T ret = null;

			if (null == pos)
				pos = DEFAULT_POS;

			if (null == rotate)
				rotate = DEFAULT_ROTATE;

			if (this.AvailableObjectList.Count > 0)
			{
				ret = AvailableObjectList.Pop ();
			}
			else if (AvailableObjectList.Count <= 0)
			{
				// Grows only while one full step still fits. For example, with CurAllocSize 3,
				// step 2 and max 5, the pool grows to 5. After that, 5+2 exceeds 5, so an empty
				// stack makes Pop return null.
				if (CurAllocSize + ExtendAllocsize <= MaxAllocsize)
				{
					if (!AllocPoolMemory(ExtendAllocsize))
						return null;

					if (AvailableObjectList.Count > 0)
						ret = AvailableObjectList.Pop ();
				}
			}

			// win(プレハブ自体を取得しない場合)を想定して確保できているかチェックがならす
			if (null == ret || !ret.IsPooled)
			{
				// If the same object was pushed twice, its second stack entry is already active
				// with IsPooled false. Pop then returns null instead of handing it out twice.
				return null;
			}

			ret.SettingObject((Vector3)pos, (Quaternion)rotate);

			return ret;
		}

		public bool Push(T obj)
		{
			if (null == obj || null == AvailableObjectList)
				return false;

			// 初期化が必要な時が来たら追加すれば動く
			obj.Clear();

			// Returned objects keep their current parent and name. Only pool-created objects get
			// renamed and reparented.
			AvailableObjectList.Push(obj);

			return true;
		}
	}
}
