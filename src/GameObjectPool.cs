/*
 * Reuses GameObjects by toggling them active instead of destroying them. ObtainItem returns the
 * first inactive pooled object or instantiates objectPrefab under parentObject, and ReleaseItem or
 * ReleaseAll deactivates objects again. Objects in initialPool start out free.
 */
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
	public GameObject objectPrefab;
	public GameObject parentObject;

	public GameObject[] initialPool;


	private class PoolItem
	{
		private GameObject mItem;
		private bool mUsed;

		public PoolItem(GameObject item)
		{
			mItem = item;
			Used = false;
		}

		/// <summary>
		/// A newly instantiated item is handed out at once, so it starts used.
		/// </summary>
		public PoolItem(GameObject parent, GameObject prefab)
		{
			mItem = NGUITools.AddChild(parent, prefab);
			Used = true;
		}

		public GameObject Item
		{
			get
			{
				return mItem;
			}
		}

		/// <summary>
		/// Being used and being active are the same state, because the setter activates or
		/// deactivates the object.
		/// </summary>
		public bool Used
		{
			get
			{
				return mUsed;
			}
			set
			{
				mUsed = value;
				NGUITools.SetActive(mItem, value);
			}
		}
	}

	private BetterList<PoolItem> mPool = new BetterList<PoolItem>();

	private void Awake()
	{
		if (initialPool != null)
		{
			for (int i = 0; i < initialPool.Length; i++)
			{
				PoolItem item = new PoolItem(initialPool[i]);
				mPool.Add(item);
			}
		}
	}

	public GameObject ObtainItem()
	{
		for (int i = 0; i < mPool.size; i++)
		{
			if (!mPool[i].Used)
			{
				mPool[i].Used = true;
				return mPool[i].Item;
			}
		}

		PoolItem newItem = new PoolItem(parentObject, objectPrefab);
		
		mPool.Add(newItem);

		return newItem.Item;
	}

	public void ReleaseItem(GameObject item)
	{
		// An object that is not in the pool is ignored.
		for (int i = 0; i < mPool.size; i++)
		{
			if (mPool[i].Item == item)
			{
				mPool[i].Used = false;
				break;
			}
		}
	}

	public void ReleaseAll()
	{
		for (int i = 0; i < mPool.size; i++)
		{
			mPool[i].Used = false;
		}
	}
}
