// Stand-in for the Unity engine (UnityEngine): the transform hierarchy with local and world positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalEuler = Vector3.zero;

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set
			{
				mLocalRotation = value;
				mLocalEuler = Vector3.zero;
			}
		}

		public Vector3 localEulerAngles
		{
			// After localRotation is set this returns zero, unlike Unity, which works the angles
			// out from the current rotation.
			get { return mLocalEuler; }
			set
			{
				mLocalEuler = value;
				mLocalRotation = Quaternion.Euler(value);
			}
		}

		#region hierarchy

		/// <summary>Setting the parent keeps the world position and scale, as the engine does.</summary>
		public Transform parent
		{
			get { return mParent; }
			// This keeps the world position and scale but leaves localRotation unchanged, so the
			// world rotation shifts under a rotated parent, unlike Unity, which keeps the world
			// rotation too.
			set
			{
				if (mParent == value)
				{
					return;
				}
				Vector3 world = position;
				Vector3 scale = lossyScale;
				SetParentKeepLocal(value);
				position = world;
				Vector3 parentScale = mParent != null ? mParent.lossyScale : Vector3.one;
				localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
			}
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		internal void SetParentKeepLocal(Transform newParent)
		{
			if (mParent != null)
			{
				mParent.mChildren.Remove(this);
			}
			mParent = newParent;
			if (newParent != null)
			{
				newParent.mChildren.Add(this);
			}
			Engine.RefreshActive(gameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.mParent != null)
				{
					t = t.mParent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public int GetChildCount()
		{
			return mChildren.Count;
		}

		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		/// <summary>Finds a child by name, or a descendant by a path of names separated by '/'.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.mChildren)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(mChildren).GetEnumerator();
		}

		#endregion

		#region space

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = mLocalRotation * Vector3.Scale(localScale, point) + localPosition;
			return mParent != null ? mParent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = mParent != null ? mParent.InverseTransformPoint(point) : point;
			p = Inverse(mLocalRotation) * (p - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public Vector3 position
		{
			get { return mParent != null ? mParent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent != null ? Vector3.Scale(mParent.lossyScale, localScale) : localScale; }
		}

		#endregion
	}
}
