/*
 * Builds a lookup from every sprite name in the assigned atlases to the atlas that holds it, so a
 * building's atlas can be fetched by its sprite name through the indexer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DDMapBuildings : MonoBehaviour
{
	[SerializeField] UIAtlas[] atlases;

	Dictionary<string, UIAtlas> mBuildingToAtlas;

	void Awake()
	{
		mBuildingToAtlas = new Dictionary<string, UIAtlas>();

		for (int i = 0 ; i < atlases.Length ; ++i)
		{
			for (int j = 0, count = atlases[i].spriteList.Count; j < count; ++j)
			{
				var sprite = atlases[i].spriteList[j];
				// Dictionary.Add throws on a repeated key, so sprite names must be unique across
				// all atlases.
				mBuildingToAtlas.Add(sprite.name, atlases[i]);
			}
		}
	}

	public UIAtlas this[string buildingName]
	{
		get { return mBuildingToAtlas[buildingName]; }
	}
}
