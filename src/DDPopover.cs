/*
 * Builds a popover of chat channels from ChatManager, one cell per channel, and after a frame lays
 * the cells out and stretches the background to fit them. Hide turns the popover off half a second
 * after the end of a frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DDPopover : MonoBehaviour {
	
	public UISlicedSprite _popoverBG;
	public GameObject _popGrid;
	private Vector3 mSize;
	public GameObject _popCellPrefab;
	private int mCount;
	private UITable mUITable;
	
	private Vector2 mCellSize = new Vector2(240, 32);
	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	private Dictionary<string, string> mChannelList = new Dictionary<string, string>();
	
	// Use this for initialization
	void Start () {
		mUITable = _popGrid.GetComponent<UITable>();
	}
	
	public void Populate() {
		for (int i = 0; i < mGridChildren.size; i++) {
			NGUITools.DestroyImmediate(mGridChildren[i]);
		}
		mGridChildren.Clear();
		BetterList<string> chatChannels = new BetterList<string>();
		
		mChannelList = SingletonMonoBehaviour<ChatManager>.Instance.ChannelList;
		// Each label keeps only its last two space-separated words: "A B C D" becomes "C D", and a
		// one-word name stays as it is.
		foreach (string key in mChannelList.Keys) {
			string label = mChannelList[key];
			string[] words = label.Split(' ');
			if(words.Length > 1) {
				label = words[words.Length - 2]
						+ " "
						+ words[words.Length - 1];
			}
			else if(words.Length > 0) {
				label = words[words.Length - 1];
			}
			chatChannels.Add(label);
		}
		
		mCount = chatChannels.size;
		
		for (int i = 0; i < mCount; i++) {
			GameObject go = NGUITools.AddChild(_popGrid, _popCellPrefab);
			UIButtonMessage script = go.GetComponent<UIButtonMessage>();
			// Presses on a cell are sent to the popover's parent object.
			script.target = transform.parent.gameObject;
			
			UILabel label = go.GetComponentInChildren<UILabel>();
			label.text = chatChannels[i];
			
			UIAnchor anchor = go.GetComponent<UIAnchor>();
			anchor.widgetContainer = _popoverBG;
			
			mGridChildren.Add(go);
			
			// Only the last cell has its child sprite turned off.
			if(i == mCount - 1) {
				go.GetComponentInChildren<UISlicedSprite>().enabled = false;
			}
		}
		StartCoroutine(Reset());
	}
	
	private void Initialize() {
		mSize = Vector3.zero;
		for (int i = 0; i < mGridChildren.size; i++) {
			UILabel label = mGridChildren[i].GetComponentInChildren<UILabel>();
			// Each cell counts at least the 32-unit cell height. Example: labels 20 and 40 high
			// add 32 + 40 = 72.
			Vector3 cellSize = mCellSize;
			Vector3 labelSize = label.relativeSize;
	
			// Check to see if the label is smaller than the cell.
			if (labelSize.y < cellSize.y) {
				labelSize.y = cellSize.y;
			}
			
			mSize.y += labelSize.y;
		}

		if (_popoverBG != null) {
			Transform trans = _popoverBG.transform;
			// Top and bottom borders are added to the summed height, the width is kept and depth
			// set to 1; with borders of 8 each, 72 becomes 88.
			mSize.y += _popoverBG.border.y + _popoverBG.border.w;
			mSize.z = 1f;
			mSize.x = _popoverBG.transform.localScale.x;
			trans.localScale = mSize;
		}
		
	}
	
	private IEnumerator Hide() {
		yield return new WaitForEndOfFrame();
		
		yield return new WaitForSeconds(.5f);
		
		gameObject.SetActiveRecursively(false);
	}
	
	private IEnumerator Reset() {
		yield return new WaitForEndOfFrame();
		
		// Runs after the frame in which the cells were added; the background is sized after the
		// table repositions them.
		mUITable.Reposition();;
		Initialize();
	}
}
