/*
 * Builds a scroll list of reward cells on Start. It fills mCellList with one reward entry,
 * instantiates the prefab once per entry under ScrollGrid and hands each cell its hashtable. It
 * then repositions the grid and resets the scroll panel.
 */
using UnityEngine;
using System.Collections;

public class DDMissionRewardRoot : MonoBehaviour {
	
	public UIPanel scrollPanel;
	public GameObject ScrollGrid;
	public GameObject TableCellPrefab;
	
	ArrayList mCellList = new ArrayList();
	
	void Start () {
		
		Hashtable dataDict;
		
		dataDict = new Hashtable();
		dataDict.Add("Name","+150 XP");
		dataDict.Add("Icon","exp_icon");
		mCellList.Add(dataDict);
		
		for (int i = 0; i < mCellList.Count; i++)
		{
			GameObject container = NGUITools.AddChild(ScrollGrid, TableCellPrefab);
			// Cells are named by their index, so they become 0, 1 and so on.
			container.name = i.ToString();
			
			if (container != null)
			{
				DDMissionRewardCell article = container.GetComponent<DDMissionRewardCell>();
				
				if (article != null)
				{
					article.SetData((Hashtable)mCellList[i]);
				}
			}
		}
		
		UIGrid grid = ScrollGrid.GetComponent<UIGrid>();
		grid.Reposition();
		
		UIDraggablePanel panel = scrollPanel.GetComponent<UIDraggablePanel>();
		panel.ResetPosition();
	}
	
	public void OnShow( GameObject sender )
	{
	}
}
