// Stand-in for the Unity engine's runtime: the live objects, script lifecycle, messages, coroutines, destruction,
// copies and scene loads, driven one frame at a time by the host (host/) or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> sTimedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<AsyncOperation, Action>> sPendingOperations = new List<KeyValuePair<AsyncOperation, Action>>();
		static readonly List<string> sSceneNames = new List<string>();
		static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo[]> sMethods = new Dictionary<string, MethodInfo[]>();
		static readonly List<bool> sPendingPauses = new List<bool>();

		static int sBuildDepth;
		static int sAssetDepth;
		static readonly List<GameObject> sBuilt = new List<GameObject>();
		static bool sInEndOfFrame;

		internal static int sLoadedLevel = -1;
		internal static string sLoadedLevelName = string.Empty;

		/// <summary>The number of frames run so far.</summary>
		internal static int FrameCount { get; private set; }

		#region registry

		internal static bool IsBuildingAsset
		{
			get { return sAssetDepth > 0; }
		}

		internal static void Register(GameObject go)
		{
			sObjects.Add(go);
		}

		internal static List<GameObject> LiveObjects()
		{
			sObjects.RemoveAll(o => o.mDestroyed);
			return new List<GameObject>(sObjects);
		}

		/// <summary>The root objects of the scene, in creation order.</summary>
		public static List<GameObject> Roots()
		{
			return LiveObjects().FindAll(o => o.transform.parent == null);
		}

		/// <summary>This transform and all below it, parents before children.</summary>
		internal static List<Transform> Subtree(Transform root)
		{
			List<Transform> list = new List<Transform>();
			AddSubtree(root, list);
			return list;
		}

		static void AddSubtree(Transform t, List<Transform> list)
		{
			list.Add(t);
			foreach (Transform child in t.mChildren.ToArray())
			{
				AddSubtree(child, list);
			}
		}

		#endregion

		#region lifecycle

		/// <summary>While a scene, view or copy is built, Awake and OnEnable wait until it is whole.</summary>
		public static void BeginBuild(bool asset)
		{
			sBuildDepth++;
			if (asset)
			{
				sAssetDepth++;
			}
		}

		public static void EndBuild(bool asset)
		{
			if (asset)
			{
				sAssetDepth--;
			}
			if (--sBuildDepth > 0)
			{
				return;
			}
			List<GameObject> built = new List<GameObject>(sBuilt);
			sBuilt.Clear();
			foreach (GameObject go in built)
			{
				if (!go.mDestroyed && !go.mIsAsset)
				{
					Activate(go);
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.mIsAsset)
			{
				return;
			}
			sBehaviours.Add(mb);
			if (sBuildDepth > 0)
			{
				if (!sBuilt.Contains(c.gameObject))
				{
					sBuilt.Add(c.gameObject);
				}
				return;
			}
			UpdateActive(mb);
		}

		internal static void RefreshActive(GameObject go)
		{
			if (go.mIsAsset)
			{
				return;
			}
			if (sBuildDepth > 0)
			{
				if (!sBuilt.Contains(go))
				{
					sBuilt.Add(go);
				}
				return;
			}
			Activate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Transform t in Subtree(go.transform))
			{
				bool active = t.gameObject.activeInHierarchy;
				foreach (Component c in t.gameObject.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.mDestroyed)
					{
						if (!active)
						{
							StopCoroutines(mb, null);
						}
						UpdateActive(mb);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && !mb.gameObject.mIsAsset && sBuildDepth == 0)
			{
				UpdateActive(mb);
			}
		}

		/// <summary>Sends Awake the first time the object is active, then OnEnable or OnDisable as its state turns.</summary>
		static void UpdateActive(MonoBehaviour mb)
		{
			if (mb.mDestroyed || mb.gameObject == null)
			{
				return;
			}
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.mAwoken)
			{
				mb.mAwoken = true;
				CallMessage(mb, "Awake", null);
				if (mb.mDestroyed)
				{
					return;
				}
			}
			bool shouldBeEnabled = active && mb.enabled;
			if (shouldBeEnabled && !mb.mOnEnableSent)
			{
				mb.mOnEnableSent = true;
				CallMessage(mb, "OnEnable", null);
			}
			else if (!shouldBeEnabled && mb.mOnEnableSent)
			{
				mb.mOnEnableSent = false;
				CallMessage(mb, "OnDisable", null);
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.mDestroyed && mb.mAwoken && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		#endregion

		#region messages

		/// <summary>Calls the method on each script of the object; answers whether any had it.</summary>
		internal static bool Deliver(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.mDestroyed)
				{
					MethodInfo method = FindMethod(mb.GetType(), methodName, value);
					if (method != null)
					{
						received = true;
						Invoke(mb, method, value);
					}
				}
			}
			return received;
		}

		internal static object InvokeByName(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo method = FindMethod(mb.GetType(), methodName, value);
			if (method == null)
			{
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			return method.Invoke(mb, args);
		}

		/// <summary>Calls a lifecycle message; an IEnumerator one runs as a coroutine.</summary>
		static void CallMessage(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo method = FindMethod(mb.GetType(), methodName, value);
			if (method != null)
			{
				Invoke(mb, method, value);
			}
		}

		static void Invoke(MonoBehaviour mb, MethodInfo method, object value)
		{
			try
			{
				object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
				IEnumerator routine = method.Invoke(mb, args) as IEnumerator;
				if (routine != null)
				{
					StartCoroutine(mb, routine, null);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		/// <summary>
		/// The most derived method of that name, private or not, taking no argument or one that fits the value.
		/// </summary>
		static MethodInfo FindMethod(Type type, string methodName, object value)
		{
			string key = type.FullName + ":" + methodName;
			MethodInfo[] candidates;
			if (!sMethods.TryGetValue(key, out candidates))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsAbstract && !found.Exists(f => SameSignature(f, m)))
						{
							found.Add(m);
						}
					}
				}
				candidates = found.ToArray();
				sMethods[key] = candidates;
			}
			MethodInfo noArgument = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] parameters = m.GetParameters();
				if (parameters.Length == 0)
				{
					noArgument = noArgument ?? m;
				}
				else if (value != null ? parameters[0].ParameterType.IsInstanceOfType(value) : !parameters[0].ParameterType.IsValueType)
				{
					if (value != null || noArgument == null)
					{
						return m;
					}
				}
			}
			return noArgument;
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters();
			ParameterInfo[] pb = b.GetParameters();
			return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
		}

		#endregion

		#region coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.gameObject.mIsAsset || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.mOwner = owner;
			c.mMethodName = methodName;
			c.mStack.Push(routine);
			Run(c);
			if (!c.mDone)
			{
				sCoroutines.Add(c);
			}
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in sCoroutines)
			{
				if (c.mOwner == (object)owner && (methodName == null || c.mMethodName == methodName))
				{
					c.mDone = true;
				}
			}
		}

		/// <summary>Runs the coroutine until it waits; a nested enumerator runs inside it.</summary>
		static void Run(Coroutine c)
		{
			while (!c.mDone)
			{
				if (c.mStack.Count == 0)
				{
					c.mDone = true;
					return;
				}
				IEnumerator top = c.mStack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.mDone = true;
					return;
				}
				if (!moved)
				{
					c.mStack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator)
				{
					c.mStack.Push((IEnumerator)yielded);
					continue;
				}
				c.mWaitingOn = yielded;
				c.mResumeTime = yielded is WaitForSeconds ? Time.time + ((WaitForSeconds)yielded).mSeconds : 0f;
				c.mYieldFrame = FrameCount;
				c.mYieldedInEndOfFrame = sInEndOfFrame;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.mWaitingOn;
			if (w is WaitForEndOfFrame)
			{
				return endOfFrame && (c.mYieldFrame < FrameCount || !c.mYieldedInEndOfFrame);
			}
			if (endOfFrame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= c.mResumeTime && c.mYieldFrame < FrameCount;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).mDone;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return c.mYieldFrame < FrameCount;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			sInEndOfFrame = endOfFrame;
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone)
				{
					continue;
				}
				if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy)
				{
					c.mDone = true;
					continue;
				}
				if (Ready(c, endOfFrame))
				{
					Run(c);
				}
			}
			sCoroutines.RemoveAll(c => c.mDone);
			sInEndOfFrame = false;
		}

		#endregion

		#region destruction

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0f)
			{
				sTimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
				return;
			}
			if (!obj.mDestroyPending)
			{
				obj.mDestroyPending = true;
				sDestroyQueue.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				List<Transform> subtree = Subtree(go.transform);
				foreach (Transform t in subtree)
				{
					foreach (Component c in t.gameObject.mComponents.ToArray())
					{
						DestroyComponent(c);
					}
				}
				if (go.transform.mParent != null)
				{
					go.transform.mParent.mChildren.Remove(go.transform);
				}
				foreach (Transform t in subtree)
				{
					t.gameObject.mDestroyed = true;
					t.mDestroyed = true;
				}
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (component != null)
			{
				DestroyComponent(component);
				component.gameObject.mComponents.Remove(component);
			}
			else
			{
				obj.mDestroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.mDestroyed)
			{
				if (mb.mOnEnableSent)
				{
					mb.mOnEnableSent = false;
					CallMessage(mb, "OnDisable", null);
				}
				StopCoroutines(mb, null);
				if (mb.mAwoken)
				{
					CallMessage(mb, "OnDestroy", null);
				}
			}
			if (!(c is Transform))
			{
				c.mDestroyed = true;
			}
		}

		static void ProcessDestroys()
		{
			for (int i = sTimedDestroys.Count - 1; i >= 0; i--)
			{
				if (Time.time >= sTimedDestroys[i].Value)
				{
					ScheduleDestroy(sTimedDestroys[i].Key, 0f);
					sTimedDestroys.RemoveAt(i);
				}
			}
			while (sDestroyQueue.Count > 0)
			{
				Object obj = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
			sBehaviours.RemoveAll(b => b.mDestroyed);
		}

		#endregion

		#region copies

		/// <summary>
		/// A copy of the object with its children and components; serialized fields are copied, and those that
		/// point inside the copied tree point at the copy. Awake and OnEnable run once the copy is whole.
		/// </summary>
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
			BeginBuild(false);
			GameObject copy;
			try
			{
				copy = CloneTree(source, map);
				copy.name = source.name + "(Clone)";
				if (parent != null)
				{
					copy.transform.SetParentKeepLocal(parent);
				}
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component)
					{
						CopyFields((Component)pair.Key, (Component)pair.Value, map);
					}
				}
			}
			finally
			{
				EndBuild(false);
			}
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.mActiveSelf = source.mActiveSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.mComponents)
			{
				if (!(c is Transform) && !c.mDestroyed)
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.mGameObject = copy;
					copy.mComponents.Add(cc);
					map[c] = cc;
					ComponentAdded(cc);
				}
			}
			foreach (Transform child in source.transform.mChildren)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParentKeepLocal(copy.transform);
			}
			return copy;
		}

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Transform)
			{
				Transform s = (Transform)source;
				Transform t = (Transform)copy;
				t.localPosition = s.localPosition;
				t.localScale = s.localScale;
				t.localRotation = s.localRotation;
				if (s.localEulerAngles != Vector3.zero)
				{
					t.localEulerAngles = s.localEulerAngles;
				}
				return;
			}
			if (source is Behaviour)
			{
				((Behaviour)copy).enabled = ((Behaviour)source).enabled;
			}
			foreach (FieldInfo field in SerializedFields(source.GetType()))
			{
				object value = field.GetValue(source);
				field.SetValue(copy, CopyValue(value, map));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			// Any other value is returned as it is, so a field holding a [Serializable] class
			// instance ends up with the copy sharing that same instance with its original, and a
			// null array, list or such instance stays null. Unity's Instantiate goes through its
			// serializer instead, which gives the copy its own instance and does not keep null for
			// these fields.
			return value;
		}

		/// <summary>Public or [SerializeField] instance fields of the kinds the engine serializes.</summary>
		public static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
					{
						fields.Add(f);
					}
				}
			}
			return fields;
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsValueType && type.Namespace == "UnityEngine") || (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type));
		}

		class ReferenceComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object x, Object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(Object obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}

		#endregion

		#region scenes

		/// <summary>Adds a scene to the build's list; its index is its place in the list.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!sScenes.ContainsKey(name))
			{
				sSceneNames.Add(name);
			}
			sScenes[name] = build;
		}

		/// <summary>The load happens at the start of the next frame, as the engine does at the end of this one.</summary>
		internal static AsyncOperation LoadScene(string name, bool additive)
		{
			AsyncOperation operation = new AsyncOperation();
			if (!sScenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return operation;
			}
			sPendingOperations.Add(new KeyValuePair<AsyncOperation, Action>(operation, () => LoadSceneNow(name, additive)));
			return operation;
		}

		/// <summary>Loads a scene at once: the first scene at start, or a pending load.</summary>
		public static void LoadSceneNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in Roots())
				{
					if (!go.mKeepOnLoad)
					{
						DestroyNow(go);
					}
				}
				sCoroutines.RemoveAll(c => c.mOwner.mDestroyed);
			}
			sLoadedLevel = sSceneNames.IndexOf(name);
			sLoadedLevelName = name;
			BeginBuild(false);
			try
			{
				sScenes[name]();
			}
			finally
			{
				EndBuild(false);
			}
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (!mb.mDestroyed && mb.mAwoken && mb.gameObject.activeInHierarchy)
				{
					CallMessage(mb, "OnLevelWasLoaded", sLoadedLevel);
				}
			}
		}

		internal static AsyncOperation CompletedOperation()
		{
			AsyncOperation operation = new AsyncOperation();
			sPendingOperations.Add(new KeyValuePair<AsyncOperation, Action>(operation, null));
			return operation;
		}

		#endregion

		#region frame loop

		/// <summary>Ends the run: every object is destroyed and nothing is left pending (a new start of the app).</summary>
		public static void Reset()
		{
			// A script's OnDestroy may make a new object (a manager asked for after its own end); those go too.
			for (int pass = 0; pass < 5 && Roots().Count > 0; pass++)
			{
				foreach (GameObject go in Roots())
				{
					DestroyNow(go);
				}
			}
			sCoroutines.Clear();
			sDestroyQueue.Clear();
			sTimedDestroys.Clear();
			sPendingOperations.Clear();
			sPendingPauses.Clear();
			sBehaviours.Clear();
			sLoadedLevel = -1;
			sLoadedLevelName = string.Empty;
			PlayerPrefs.Reload();
		}

		/// <summary>The player leaves the app (true) or comes back (false), at the start of a coming frame.</summary>
		public static void QueuePause(bool paused)
		{
			sPendingPauses.Add(paused);
		}

		/// <summary>Sends OnApplicationPause to every active script.</summary>
		public static void SendPause(bool paused)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (!mb.mDestroyed && mb.mAwoken && mb.gameObject.activeInHierarchy)
				{
					CallMessage(mb, "OnApplicationPause", paused);
				}
			}
		}

		/// <summary>
		/// One frame: pending loads and pauses, Start, Update, coroutines, LateUpdate, end-of-frame coroutines and the
		/// objects destroyed during the frame.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			FrameCount++;
			Time.Advance(deltaTime);

			if (sPendingPauses.Count > 0)
			{
				bool paused = sPendingPauses[0];
				sPendingPauses.RemoveAt(0);
				SendPause(paused);
			}

			List<KeyValuePair<AsyncOperation, Action>> operations = new List<KeyValuePair<AsyncOperation, Action>>(sPendingOperations);
			sPendingOperations.Clear();
			foreach (KeyValuePair<AsyncOperation, Action> pair in operations)
			{
				if (pair.Value != null)
				{
					pair.Value();
				}
				pair.Key.mProgress = 1f;
				pair.Key.mDone = true;
			}

			// Only Start, Update and LateUpdate reach scripts in each frame here; FixedUpdate and
			// OnGUI, which Unity also sends during play, are never called.
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (Runs(mb) && !mb.mStarted)
				{
					mb.mStarted = true;
					CallMessage(mb, "Start", null);
				}
			}
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (Runs(mb) && mb.mStarted)
				{
					CallMessage(mb, "Update", null);
				}
			}
			ResumeCoroutines(false);
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (Runs(mb) && mb.mStarted)
				{
					CallMessage(mb, "LateUpdate", null);
				}
			}
			ResumeCoroutines(true);
			ProcessDestroys();
			Input.EndFrame();
		}

		#endregion
	}
}
