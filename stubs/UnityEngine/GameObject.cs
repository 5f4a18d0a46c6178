// Stand-in for the Unity engine (UnityEngine): game objects, their components and the messages sent to them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mKeepOnLoad;

		/// <summary>A view (prefab) held as an asset: it is never live and gets no messages.</summary>
		internal bool mIsAsset;

		Transform mTransform;

		/// <summary>
		/// layer and tag are plain fields in this stub, so any number or string is stored. Unity
		/// reports an error for a layer outside 0 to 31, and throws for a tag that is not defined
		/// in the project.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Engine.IsBuildingAsset)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			mIsAsset = asset;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!asset)
			{
				Engine.Register(this);
			}
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		#region active state

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.parent)
				{
					if (!t.gameObject.mActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>Reads as active in the hierarchy; writing sets this object's own state.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
			{
				return;
			}
			mActiveSelf = value;
			Engine.RefreshActive(this);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in Engine.Subtree(mTransform))
			{
				t.gameObject.mActiveSelf = state;
			}
			Engine.RefreshActive(this);
		}

		#endregion

		#region components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.mGameObject = this;
			component.name = name;
			mComponents.Add(component);
			Engine.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c) && !c.mDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in mComponents)
			{
				if (c is T && !c.mDestroyed)
				{
					found.Add((T)c);
				}
			}
			return found.ToArray();
		}

		/// <summary>The first component of the type on this object or an active child, depth first.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (Transform t in Engine.Subtree(mTransform))
			{
				if (t != mTransform && !t.gameObject.activeInHierarchy)
				{
					continue;
				}
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			foreach (Transform t in Engine.Subtree(mTransform))
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy)
				{
					continue;
				}
				found.AddRange(t.gameObject.GetComponents<T>());
			}
			return found.ToArray();
		}

		#endregion

		#region messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the method on every script of this object; an inactive object gets nothing.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Engine.Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					received |= Engine.Deliver(t.gameObject, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		/// <summary>Calls the method on every script of this object and its active children.</summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in Engine.Subtree(mTransform))
			{
				if (t.gameObject.activeInHierarchy)
				{
					received |= Engine.Deliver(t.gameObject, methodName, parameter);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		#endregion

		/// <summary>
		/// Finds an active object by name; a name with '/' is a path whose parts are parent and child
		/// names, and a leading '/' anchors it at a root.
		/// </summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
				{
					continue;
				}
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i])
					{
						break;
					}
				}
				if (i < 0 && (!rooted || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}
	}
}
