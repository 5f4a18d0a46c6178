/*
 * Spawns numClouds copies of the cloud prefab as children of this object on Awake.
 */
using UnityEngine;

public class MapCloudGenerator : MonoBehaviour
{
	public GameObject cloudPrefab;

	public int numClouds;

	void Awake ()
	{
		for (int i = 0 ; i < numClouds ; ++i)
		{
			NGUITools.AddChild (gameObject, cloudPrefab);
		}
	}
}
