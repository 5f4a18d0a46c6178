// Stand-in for the NGUI UI library (UIAtlas): a small working replacement of the members the game calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of sprites.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
	}

	public List<Sprite> spriteList = new List<Sprite>();
}
