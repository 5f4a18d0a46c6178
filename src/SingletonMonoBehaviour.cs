using UnityEngine;

/// <summary>
/// Base of the managers: one instance of T for the whole run, kept across scene loads. The first
/// Instance read creates it on a new game object named after T when no scene object has awoken
/// yet; a later copy, such as the one in a reloaded scene, destroys itself.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	#region fields

	private static T mInstance;

	#endregion

	#region properties

	public static T Instance
	{
		get
		{
			// A destroyed instance also compares equal to null, so a new one is made then.
			if (mInstance == null)
			{
				// The engine runs Awake inside AddComponent, which sets mInstance.
				GameObject go = new GameObject(typeof(T).Name);
				go.AddComponent<T>();
			}
			return mInstance;
		}
	}

	#endregion

	#region methods

	/// <summary>
	/// Managers set themselves up in Init, which runs once, here, for the instance that is kept.
	/// </summary>
	protected virtual void Awake()
	{
		if (mInstance != null && mInstance != this)
		{
			Destroy(gameObject);
			return;
		}

		mInstance = this as T;
		DontDestroyOnLoad(gameObject);
		Init();
	}

	protected virtual void Init()
	{
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// Only the kept instance clears the reference; a destroyed copy leaves it alone.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	#endregion
}
