/*
 * Shows one chat-token package as a row with its token amount and coin cost, and on a buy press
 * sends the package id up the object hierarchy.
 */
using UnityEngine;

public class DDChatTokenCell : MonoBehaviour {
	
	public UISlicedSprite Background;
	public UILabel _tokenPackage;
	public UILabel _coinCost;
	private int mTokenPackage;
	private int mCoinCost;
	private int mPackageId;
	
	public AudioSource clickSound;
	
	public void SetData(ChatTokenPackageModel tokenModel, int index) {
		// Set Background
		UISlicedSprite spr = Background.GetComponent<UISlicedSprite>();
		// Rows alternate by index: index 0 is grey, index 1 white, index 2 grey again.
		spr.color = ((index % 2) == 0) ? Color.grey : Color.white;
		
		// Set all them variables
		mTokenPackage = tokenModel.Amount;
		mCoinCost = tokenModel.Cost;
		mPackageId = tokenModel.PackageId;
		
		_tokenPackage.text = mTokenPackage.ToString() + " Chat Tokens";
		_coinCost.text = mCoinCost.ToString();
	}
	
	public int PackageID {
		get { return mPackageId; }
	}
	
	public void OnBuy() {
		// DontRequireReceiver keeps the call silent if no ancestor defines BuyChatTokens; the
		// click sound plays either way.
		SendMessageUpwards ("BuyChatTokens", mPackageId, SendMessageOptions.DontRequireReceiver);
		clickSound.Play();
	}
}
