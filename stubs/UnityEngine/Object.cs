// Stand-in for the Unity engine (UnityEngine): the base of every engine object, with the engine's null semantics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId = 1;

		internal bool mDestroyed;
		internal bool mDestroyPending;
		readonly int mInstanceId = sNextId++;
		string mName = string.Empty;

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		#region null semantics

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.mDestroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return this == (other as Object) && (other is Object || other == null);
		}

		public override int GetHashCode()
		{
			return mInstanceId;
		}

		#endregion

		#region creation and destruction

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null);
		}

		/// <summary>Destroyed at the end of the frame, or after t seconds.</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.mKeepOnLoad = true;
			}
		}

		#endregion

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}

	/// <summary>Marks a private field as serialized: it is copied by Instantiate and filled when a scene is built.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
