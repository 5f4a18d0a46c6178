using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Chat list that fills a grid with pooled DDChatCell objects, one per message, and repositions the
/// grid a frame later.
/// </summary>
public class DDChatScroller : MonoBehaviour {
	
	public UIDraggablePanel chatScrollPanel;
	public GameObject ScrollGrid;
	public GameObject TableCellPrefab;
	public GameObject BackgroundRef;
	private UIGrid mUIGrid;
	public GameObjectPool cellPool;
	
	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	
	// Use this for initialization
	void Start () {
		mUIGrid = ScrollGrid.GetComponent<UIGrid>();
	}
	
	public void OnEnable() {
	}
	
	private IEnumerator SetBounds()
	{
		// Adjust the bounds because NGUI's bounds calculation is not working. The grid does not seem to
		// calculate its bounds before first frame. So wait for one frame...
		yield return new WaitForSeconds(0.1f);
		
		yield return new WaitForEndOfFrame();
		Vector3 tempVec = chatScrollPanel.transform.localPosition;
		chatScrollPanel.transform.localPosition = new Vector3(0, tempVec.y, tempVec.z);
	}
	
	public void ChatUpdate(BetterList<ChatMessageModel> messages) {
		
		// Every cell goes back to the pool before refilling, so cells are reused rather than
		// destroyed; an empty or null list leaves the grid empty.
		cellPool.ReleaseAll();
		mGridChildren.Clear();
		
		ResetPos();
		if(messages != null) {		
			for (int i = 0; i < messages.size; ++i) 
			{		
				// Get Pooled Version of our Cells
				GameObject go = cellPool.ObtainItem();
				mGridChildren.Add(go);

				// Zero-padded index names ("007") keep the grid's name-based sort in message order
				// up to 999 messages.
				go.name = i.ToString("000");

				if (go != null) {
					DDChatCell goScript = go.GetComponent<DDChatCell>();

					if (goScript != null) {
						goScript.SetData(messages[i], i);
					}
				}
			}
		}
		
		// Clean up avatars that are no longer in use
		SingletonMonoBehaviour<ChatManager>.Instance.ClearUnusedChatAvatars();
		
		// The grid is laid out again after the end of the frame so the new cells are included in
		// its bounds.
		StartCoroutine(Reset());
	}
	
	
	
	public void ResetPos()
	{
		if (mUIGrid != null && mUIGrid.enabled) mUIGrid.Reposition();
		chatScrollPanel.ResetPosition();
	}
	
	private IEnumerator Reset()
	{
		yield return new WaitForEndOfFrame();

		mUIGrid.Reposition();
	}
}
