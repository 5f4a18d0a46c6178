using System;
using System.Collections.Generic;

/// <summary>
/// Response whose data is stored in a model for a given model ID
/// </summary>
public abstract class BaseModelResponse<T> : BaseResponse where T : new()
{
	/// <summary>
	/// Static per T, so every Get with the same id returns the same instance for the life of the
	/// app.
	/// </summary>
	protected static Dictionary<string, T> mObjects = new Dictionary<string, T>() ;
	
	/// <summary>
	/// Creates and stores an empty instance on first request; it never returns null.
	/// </summary>
	public static T Get(string id)
	{
		if (!mObjects.ContainsKey(id))
		{
			mObjects.Add(id, new T());
		}
		return mObjects[id];
	}
	
	public static T Get(int id)
	{
		// Ints are stored as their string form, so Get(5) and Get("5") share one object.
		string strId = id.ToString();
		if (!mObjects.ContainsKey(strId))
		{
			mObjects.Add(strId, new T());
		}
		return mObjects[strId];
	}
	
	/// <summary>
	/// Removes only the first key mapped to this instance; breaking right after Remove avoids
	/// modifying the dictionary mid-enumeration.
	/// </summary>
	public void Release()
	{
		foreach(string key in mObjects.Keys)
		{
			if(mObjects[key].Equals(this))
			{
				// Remove the object from the database.
				mObjects.Remove(key);
				break;
			}
		}
	}
}
