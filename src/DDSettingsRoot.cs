/*
 * Manages the settings scroll list. At start it fits the clip area to the background, empties the
 * grid and resets the scroll position after the frame. Add methods create header, switch, login
 * and separator rows named by a running counter, and ValueChanged, reached from switch cells,
 * saves each switch to PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class DDSettingsRoot : MonoBehaviour {
	
	public GameObject _headerPrefab;
	public GameObject _switchPrefab;
	public GameObject _loginPrefab;
	public GameObject _separatorPrefab;
	UIDraggablePanel mSettingsScrollPanel;
	public GameObject _scrollGrid;
	public GameObject _backgroundRef;
	
	private int mIndex = 0;
	
	public DDSettingsSwitchCell soundSetting;

	BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	
	void Start (){
		mSettingsScrollPanel = gameObject.GetComponent<UIDraggablePanel>();
		UIPanel uiScrollPanel = gameObject.GetComponent<UIPanel>();
		// Keeps the clip centre and takes the width and height from the background's scale. For
		// example, a background scaled 640 by 960 gives a 640×960 clip area.
		uiScrollPanel.clipRange = new Vector4(uiScrollPanel.clipRange.x, uiScrollPanel.clipRange.y,  _backgroundRef.transform.localScale.x, _backgroundRef.transform.localScale.y);
		UpdateGrid();
		StartCoroutine(Reset());
	}

	void UpdateGrid()
	{
		// Rows are destroyed immediately rather than at the end of the frame, so the grid is
		// already empty when this returns.
		for (int i = 0; i < mGridChildren.size; ++i)
			NGUITools.DestroyImmediate(mGridChildren[i]);
		mGridChildren.Clear();
	}
	
	private IEnumerator Reset() { 
		// Waiting for the end of the frame lets the reset apply to the content present in this
		// frame.
		yield return new WaitForEndOfFrame();
		mSettingsScrollPanel.ResetPosition();
	}

	void PreNavigate()
	{
		soundSetting.Setup("settings_sound");
	}
	
	void AddHeader (string title)
	{
		GameObject newGridGO = NGUITools.AddChild(_scrollGrid.gameObject, _headerPrefab);
		mGridChildren.Add(newGridGO);
		newGridGO.name = mIndex.ToString();
		mIndex++;
		if (newGridGO != null) {
			DDSettingsHeaderCell checkCell = newGridGO.GetComponent <DDSettingsHeaderCell>();
			checkCell.Title = title;
		}
	}
	void AddSwitch (string title, string key)
	{
		
		GameObject newGridGO = NGUITools.AddChild(_scrollGrid.gameObject, _switchPrefab);
		mGridChildren.Add(newGridGO);
		newGridGO.name = mIndex.ToString();
		mIndex++;
		
		if (newGridGO != null) {
			DDSettingsSwitchCell checkCell = newGridGO.GetComponent <DDSettingsSwitchCell>();
			checkCell.Title = title;
			checkCell.Key = key;
			// A key that was never saved reads as 0, so a new switch starts off.
			bool state = (PlayerPrefs.GetInt(key) == 0) ? false : true;
			checkCell.SetState(state);
		}
	}

	void AddLogin (string title, string description)
	{
		
		GameObject newGridGO = NGUITools.AddChild(_scrollGrid.gameObject, _loginPrefab);
		mGridChildren.Add(newGridGO);
		newGridGO.name = mIndex.ToString();
		mIndex++;
		
		if (newGridGO != null) {
			DDSettingsLoginCell checkCell = newGridGO.GetComponent <DDSettingsLoginCell>();
			checkCell.Title = title;
			checkCell.Description = description;
		}
	}
	
	void AddSeparator ()
	{
		
		GameObject newGridGO = NGUITools.AddChild(_scrollGrid.gameObject, _separatorPrefab);
		mGridChildren.Add(newGridGO);
		newGridGO.name = mIndex.ToString();
		mIndex++;
	}
	
	void ValueChanged(DDSettingsSwitchCell sender){
		String key = sender.Key;
		// The cast truncates, so a value of 1 saves 1 and any value below 1 saves 0.
		int setting  = (int) sender._sliderObject.sliderValue;
		PlayerPrefs.SetInt(key, setting);
	}

}
