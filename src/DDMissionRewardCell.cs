/*
 * Shows one reward entry from a hashtable with "Name" and "Icon" keys and loads the icon into the
 * "MissionTextures" packer group.
 */
using UnityEngine;
using System.Collections;

public class DDMissionRewardCell : MonoBehaviour {
	
	public UITexture _rewardIcon;
	public UILabel _rewardLabel;
	
	private Hashtable mDataDict = new Hashtable();
	
	public void SetData( Hashtable dataDict ) {
		
		mDataDict = dataDict;
		
		_rewardLabel.text = dataDict["Name"].ToString();
		
		SingletonMonoBehaviour<DynamicTexturePacker>.Instance.AddTexture(_rewardIcon, dataDict["Icon"].ToString(), "MissionTextures");
	}
	
	public Hashtable DataDict {
		get {
			return mDataDict;
		}
	}
}
