/*
 * A battle-item row showing an item's icon, name, duel_initiative bonus, and either its stock or
 * its cash price. OnBuy sends UseBattleItem up the hierarchy when stock exists and BuyBattleItem
 * otherwise.
 */
using System;
using UnityEngine;

public class DDBattleItemCell : MonoBehaviour {
	
	public UISlicedSprite Background;
	
	public UITexture	_itemIcon;
	public UILabel		_itemName;
	public UILabel		_itemValue;
	public UILabel 		_cashCost;
	public UILabel 		_buttonLabel;
	
	private string 	mItemName;
	private string 	mItemValue;
	private int		mCashCost;
	
	private InventoryTacticalItemModel mInvModel;
	private TacticalItemModel mItemModel;
	
	private bool mInStock;
	
	public TacticalItemModel ItemModel {
		get {
			return mItemModel;
		}
	}

	public void SetData(InventoryTacticalItemModel itemModel, int index, int qty)
	{
		// Only this overload sets mInvModel, so UseBattleItem carries an inventory entry only when
		// it was used.
		mInvModel = itemModel;
		SetData (itemModel.Item, index, qty);
	}
	
	public void SetData(TacticalItemModel itemModel, int index, int qty)
	{
		// Row shading alternates: even indices are grey and odd ones white.
		Background.GetComponent<UISlicedSprite>().color = (index % 2 == 0 ? Color.grey : Color.white);
		
		mItemModel = itemModel;
		
		// The previously shown icon is unloaded by texture name first, so a reused cell releases
		// its old file.
		if(_itemIcon.mainTexture != null)
		{
			ResourceManager.Instance.UnloadFile(_itemIcon.mainTexture.name);
		}
		ResourceManager.Instance.LoadFile(mItemModel.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", this.OnLoadBattleItem, _itemIcon );
		
		mItemName = mItemModel.Name;
		mItemValue = mItemModel.Attributes.GetAttributeModel("duel_initiative").Value.ToString();
		mCashCost = mItemModel.PurchasePrice.CashCost;
		
		_itemName.text = mItemName;
		_itemValue.text = "+" + mItemValue;
		
		// A quantity above zero switches the cell to use mode. Zero or less shows the price and
		// leaves the button label unchanged.
		if(qty > 0)
		{
			mInStock = true;
			
			_cashCost.text = "[aaaaaa]Stock: " + qty.ToString();
			_buttonLabel.text = "Use";
		}
		else
		{
			mInStock = false;
			_cashCost.text = "$" + mCashCost.ToString();
		}
	}
	
	private void OnLoadBattleItem(Texture2D responce, System.Object storedData, bool final)
	{
		if(responce != null)
		{
			UITexture txtr = (UITexture)storedData;
			txtr.material = null;
			txtr.mainTexture = responce;
			
			txtr.MakePixelPerfect();
		}
	}
	
	void OnDestroy()
	{
		if(_itemIcon.mainTexture != null)
		{
			ResourceManager.Instance.UnloadFile(_itemIcon.mainTexture.name);
		}
	}
	
	public void OnBuy()
	{	
		if(mInStock)
		{
			SendMessageUpwards( "UseBattleItem", mInvModel, SendMessageOptions.DontRequireReceiver );
		}
		else
		{					
			SendMessageUpwards( "BuyBattleItem", mItemModel, SendMessageOptions.DontRequireReceiver );
		}
	}
}
