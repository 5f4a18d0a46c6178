/*
 * Renders one market tile for an item: coloured name, stat labels, upgrade class, durability,
 * price or level lock, and an image registered with the shared DynamicTexturePacker under the
 * "MarketItem" group. SetItemModel stores the catalog item and an optional inventory entry, then
 * calls UpdateDisplay. While the tile is enabled, responses to six Market web calls also call
 * UpdateDisplay, which then looks up the inventory entry from the current player if none is held.
 * mCurrentTextureName records the registered texture, so the next refresh and OnDisable can remove
 * it.
 */
using System;
using UnityEngine;

public class UIMarketItem : MonoBehaviour {
	#region private members
	[SerializeField]
	private UISprite bgFrame;
	[SerializeField]
	private UILabel bottomLeftLabel;
	[SerializeField]
	private UILabel bottomRightLabel;
	[SerializeField]
	private UILabel classLabel;
	[SerializeField]
	private UILabel tapToBuyLabel;
	[SerializeField]
	private UILabel centerLabel;
	[SerializeField]
	private UILabel topLabel;
	[SerializeField]
	private UILabel durabilityLabel;
	[SerializeField]
	private UISprite durabilityBG;
	[SerializeField]
	private UITexture itemSprite;
	[SerializeField]
	private UITexture itemBackground;
	[SerializeField]
	private UISprite currencyIcon;
	[SerializeField]
	private UIDragPanelContents mDragPanelContents;
	private ItemModel mItemModel;
	private InventoryItemModel mInventoryItemModel;
	/// <summary>
	/// Empty means no texture is registered. Otherwise it holds the item image path, or the lock
	/// texture's name when the item is locked.
	/// </summary>
	private	string	mCurrentTextureName = string.Empty;
	[SerializeField] private Texture2D lockTexture;
	public GameObject indicatorPrefab;
	#endregion
	#region properties
	public ItemModel itemModel { get { return mItemModel; } }
	public InventoryItemModel inventoryItemModel { get { return mInventoryItemModel; } }
	public UIDragPanelContents dragPanelContents { get { return mDragPanelContents; } }
	#endregion

	#region protected methods

	/// <summary>
	/// Every response to these six calls reaches OnUpdate. The handler is removed in OnDisable, so
	/// a disabled tile is not refreshed.
	/// </summary>
	private void OnEnable() {
		WebServiceManager.Instance.AddResponseHandler(OnUpdate, "Market", "RepairAll");
		WebServiceManager.Instance.AddResponseHandler(OnUpdate, "Market", "PurchaseItem");
		WebServiceManager.Instance.AddResponseHandler(OnUpdate, "Market", "SellItem");
		WebServiceManager.Instance.AddResponseHandler(OnUpdate, "Market", "UseItem");
		WebServiceManager.Instance.AddResponseHandler(OnUpdate, "Market", "RepairItem");
		WebServiceManager.Instance.AddResponseHandler(OnUpdate, "Market", "UpgradeItem");
	}
	
	public void OnDisable() {
		if (mCurrentTextureName != string.Empty) {
			// Clearing the name afterwards stops UpdateDisplay from removing the same texture a
			// second time.
			SingletonMonoBehaviour<DynamicTexturePacker>.Instance.RemoveTexture(mCurrentTextureName, "MarketItem", false);
			mCurrentTextureName = string.Empty;
		}

		WebServiceManager.Instance.RemoveResponseHandler(OnUpdate);
	}
	
	public void SetItemModel(ItemModel itemModel, InventoryItemModel inventoryItemModel) {
		// The level is zero-padded to four digits, so level 7 with Id 12 gives "(0007)12". String
		// order of these names then follows level for levels up to 9999.
		name = "(" + itemModel.Level.ToString("0000") + ")" + itemModel.Id;
		mItemModel = itemModel;
		mInventoryItemModel = inventoryItemModel;
		// Passing false keeps the given inventory entry as it is, even when it is null.
		UpdateDisplay(false);
	}

	/// <summary>
	/// When checkForInventory is true, a null inventory entry is filled from the current player's
	/// inventory. When false, the entry from SetItemModel is used.
	/// </summary>
	public void UpdateDisplay(bool checkForInventory) {
		//hide background for wep, armour, consumable & tactical
		if (inventoryItemModel != null) {
			// This tests the entry before the lookup below. The tactical and consumable branches
			// later set the background again, based on the owned quantity.
			NGUITools.SetActive(itemBackground.gameObject, false);
		}

		// display stats
		if (checkForInventory && mInventoryItemModel == null) {
			mInventoryItemModel = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.GetInventoryItem(itemModel.GetType(), itemModel.Id);
		}

		string color = string.Empty;

		// Armour or weapons priced in credits but not cash get a green tag. The cyan tag for
		// hidden items overrides it.
		if (mItemModel.IsArmour()||mItemModel.IsWeapon()) {
			if (mItemModel.PurchasePrice.HasCreditCost && !mItemModel.PurchasePrice.HasCashCost) {
				color = "[75ff45]";
			}
		}

		if (mItemModel.Hidden) {
			color = "[00ffff]";
		}

		topLabel.text = color + mItemModel.Name;




		// display image
		if (mCurrentTextureName != string.Empty) {
			// The previous texture must be released here because both price branches at the end
			// register a new one.
			SingletonMonoBehaviour<DynamicTexturePacker>.Instance.RemoveTexture(mCurrentTextureName, "MarketItem", false);
			mCurrentTextureName = string.Empty;
		}

		bool hasInventoryItem = mInventoryItemModel != null;

		if (mItemModel.IsArmour()) {
			float huntDefense = mItemModel.Attributes.HuntDefense.Value;

			if (hasInventoryItem) {
				// The multiplier is 0.9 plus 0.1 per upgrade level, so level 1 gives about 1.0 and
				// level 3 about 1.2. The cast expects an InventoryArmourModel.
				float multiplier = 0.9f + (((mInventoryItemModel as InventoryArmourModel).UpgradeLevel) * 0.1f);
				huntDefense *= multiplier;

				SetClassLabel((mInventoryItemModel as InventoryArmourModel).UpgradeLevel);
			}
			else
			{
				classLabel.text = string.Empty;
			}

			bottomLeftLabel.text = string.Empty;
			// The int cast truncates, so a defense of 49.9 shows as "D: 49".
			bottomRightLabel.text = "D: " + ((int)huntDefense).ToString();

		}



		else if (mItemModel.IsWeapon()) {
			// The base damage range is ±10%, so HuntDamage 100 gives 90-110. At upgrade level 2 it
			// shows roughly 99-121.
			float huntDamageMin = mItemModel.Attributes.HuntDamage.Value * 0.9f;
			float huntDamageMax = mItemModel.Attributes.HuntDamage.Value * 1.1f;

			if (hasInventoryItem) {
				float multiplier = 0.9f + (((mInventoryItemModel as InventoryWeaponModel).UpgradeLevel) * 0.1f);
				huntDamageMin *= multiplier;
				huntDamageMax *= multiplier;

				SetClassLabel((mInventoryItemModel as InventoryWeaponModel).UpgradeLevel);
			}
			else
			{
				classLabel.text = string.Empty;
			}

			float huntDefense = mItemModel.Attributes.HuntDefense.Value;
		
			bottomLeftLabel.text = "A: " + ((int)huntDamageMin).ToString() + "-" + ((int)huntDamageMax).ToString();
			bottomRightLabel.text = "D: " + ((int)huntDefense).ToString();
		}
		else if (mItemModel.IsTactical()) {
			// A positive quantity shows the owned count and hides the background. A missing entry,
			// or a quantity of zero, shows the background instead.
			if (mInventoryItemModel != null && (mInventoryItemModel as InventoryTacticalItemModel).Qty > 0) {
				bottomLeftLabel.text = "Owned: " + (mInventoryItemModel as InventoryTacticalItemModel).Qty.ToString();
				NGUITools.SetActive(itemBackground.gameObject, false);
			}
			else {
				bottomLeftLabel.text = string.Empty;
				NGUITools.SetActive(itemBackground.gameObject, true);
			}
			bottomRightLabel.text = string.Empty;
			classLabel.text = string.Empty;

			// Only the first XP bonus present is shown, checked in the order heal, hunt, duel,
			// rift. Percent units add "%", so a value of 10 in percent shows "+10%".
			if (mItemModel.Attributes != null && mItemModel.Attributes.HasHealXP) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.HealXP.Value;
				if (mItemModel.Attributes.HealXP.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}
			else if (mItemModel.Attributes != null && mItemModel.Attributes.HasHuntXP) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.HuntXP.Value;
				if (mItemModel.Attributes.HuntXP.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}
			else if (mItemModel.Attributes != null && mItemModel.Attributes.HasDuelXP) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.DuelXP.Value;
				if (mItemModel.Attributes.DuelXP.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}
			else if (mItemModel.Attributes != null && mItemModel.Attributes.HasRiftXP) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.RiftXP.Value;
				if (mItemModel.Attributes.RiftXP.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}

		}
		else if (mItemModel.IsConsumable()) {
			//display x in bottom left if yoy have it in inventory
			if (mInventoryItemModel != null && (mInventoryItemModel as InventoryConsumableItemModel).Qty > 0) {
				bottomLeftLabel.text = "Owned: " + (mInventoryItemModel as InventoryConsumableItemModel).Qty.ToString();
				NGUITools.SetActive(itemBackground.gameObject, false);
			}

			else {
				bottomLeftLabel.text = string.Empty;
				NGUITools.SetActive(itemBackground.gameObject, true);
			}
			classLabel.text = string.Empty;

			// Unlike the tactical branch, this reads Attributes without a null check, so
			// consumables need Attributes set.
			if (mItemModel.Attributes.HasHealth) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.Health.Value;
				if (mItemModel.Attributes.Health.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}
			else if (mItemModel.Attributes.HasEnergy) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.Energy.Value;
				if (mItemModel.Attributes.Energy.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}
			else if (mItemModel.Attributes.HasStamina) {
				bottomRightLabel.text = "+" + mItemModel.Attributes.Stamina.Value;
				if (mItemModel.Attributes.Stamina.Unit == AttributeModel.UnitType.Percent) {
					bottomRightLabel.text += "%";
				}
			}
			else {
				bottomRightLabel.text = string.Empty;
			}
		
		}

		// Durability starts hidden and is shown again only for owned armour and weapons below.
		NGUITools.SetActive(durabilityLabel.gameObject, false);
		NGUITools.SetActive(durabilityBG.gameObject, false);

		// indicator stuff
		if (SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial) {
			// Find by name keeps a tile from adding a second indicator. Outside the tutorial, an
			// existing indicator is left in place.
			Transform indicator = transform.Find("Inventory Indicator");
			if (SingletonMonoBehaviour<TutorialManager>.Instance.IndicatorState == "buy_potion" && mItemModel.Name == "Healing Potion") {
				if (indicator == null) {
					SetIndicator();
				}
			}

			else if (SingletonMonoBehaviour<TutorialManager>.Instance.IndicatorState == "buy_gun" && mItemModel.Name == "Cobra .22") {
				if (indicator == null) {
					SetIndicator();
				}
			}
			else {
				if (indicator != null) {
					// DestroyImmediate removes the child at once rather than at frame end, so a
					// refresh in the same frame will not find it.
					DestroyImmediate(indicator.gameObject);
				}
			}
		}


		// display price info

		if (itemModel.Level > SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level) {
			// An item above the player's level shows "Level N" and the lock texture, with stats,
			// class and price hidden.
			classLabel.text = string.Empty;
			NGUITools.SetActive(bottomLeftLabel.gameObject, false);
			NGUITools.SetActive(bottomRightLabel.gameObject, false);
			NGUITools.SetActive(tapToBuyLabel.gameObject, false);
			centerLabel.text = "Level " + itemModel.Level;
			NGUITools.SetActive(currencyIcon.gameObject, false);
			SingletonMonoBehaviour<DynamicTexturePacker>.Instance.AddTexture(itemSprite, lockTexture, "MarketItem");
			mCurrentTextureName = lockTexture.name;
		}
		else {
			NGUITools.SetActive(bottomLeftLabel.gameObject, true);
			NGUITools.SetActive(bottomRightLabel.gameObject, true);
			// The placeholder path is passed for use in place of the item image.
			SingletonMonoBehaviour<DynamicTexturePacker>.Instance.AddTexture(itemSprite, "Textures/Market/" + mItemModel.Image, "MarketItem", "Textures/Market/Placeholder/itm_placeholder");
			mCurrentTextureName = mItemModel.Image;

			// Owned armour and weapons show durability instead of a price. Other owned items still
			// show the price.
			if (inventoryItemModel != null) {
				NGUITools.SetActive(tapToBuyLabel.gameObject, false);
				NGUITools.SetActive(centerLabel.gameObject, false);
				NGUITools.SetActive(currencyIcon.gameObject, false);


				if (mItemModel.IsArmour()) {
					NGUITools.SetActive(durabilityLabel.gameObject, true);
					int condition = (mInventoryItemModel as InventoryArmourModel).Condition;
					color = "[ffffff]";
					durabilityLabel.text = color + condition.ToString() + "%";
					NGUITools.SetActive(durabilityBG.gameObject, true);
					// Any condition below 100 gives a translucent red background; exactly 100
					// gives translucent grey.
					durabilityBG.color = condition < 100 ? new Color(1f, 0.184f, 0.184f, 0.5f) : new Color(0.33f, 0.33f, 0.33f, 0.5f);
					durabilityBG.MakePixelPerfect();
				}
				else if (mItemModel.IsWeapon()) {
					NGUITools.SetActive(durabilityLabel.gameObject, true);
					int condition = (mInventoryItemModel as InventoryWeaponModel).Condition;
					color = "[ffffff]";
					durabilityLabel.text = color + condition.ToString() + "%";
					NGUITools.SetActive(durabilityBG.gameObject, true);
					durabilityBG.color = condition < 100 ? new Color(1f, 0.184f, 0.184f, 0.5f) : new Color(0.33f, 0.33f, 0.33f, 0.5f);
					durabilityBG.MakePixelPerfect();
				}
				else {
					NGUITools.SetActive(tapToBuyLabel.gameObject, true);
					NGUITools.SetActive(centerLabel.gameObject, true);
					NGUITools.SetActive(currencyIcon.gameObject, true);
					DisplayPurchaseInfo();
				}
			}
			else {
				DisplayPurchaseInfo();
			}
		}

	}

	

	#endregion

	#region private methods
	/// <summary>
	/// Takes the first cost present, in the order cash, Aethyr, credit, which sets the colour and
	/// icon. If a price exists but none of the three costs do, the label shows an uncoloured "0"
	/// and the icon is left unchanged.
	/// </summary>
	private void DisplayPurchaseInfo() {
		string color = string.Empty;
		int  cost = 0;
		if (mItemModel.HasPurchasePrice) {
			if (mItemModel.PurchasePrice.HasCashCost) {
				color = "[75ff45]";
				cost = mItemModel.PurchasePrice.CashCost;
				NGUITools.SetActive(currencyIcon.gameObject, true);
				currencyIcon.spriteName = "icon_cash";
				currencyIcon.MakePixelPerfect();
			}
			else if (mItemModel.PurchasePrice.HasAethyrCost) {
				color = "[45f8ff]";
				cost = mItemModel.PurchasePrice.AethyrCost;
				NGUITools.SetActive(currencyIcon.gameObject, true);
				currencyIcon.spriteName = "icon_mana";
				currencyIcon.MakePixelPerfect();
			}
			else if (mItemModel.PurchasePrice.HasCreditCost) {
				color = "[ff2586]";
				cost = mItemModel.PurchasePrice.CreditCost;
				NGUITools.SetActive(currencyIcon.gameObject, true);
				currencyIcon.spriteName = "icon_eldercoins";
				currencyIcon.MakePixelPerfect();
			}

			if (mItemModel.PriceMultiplier == "level") {
				// With PriceMultiplier "level", a cost of 10 at player level 7 shows 70.
				cost *= SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level;
			}

			centerLabel.text = color + cost.ToString();
		}
		else {
			centerLabel.text = string.Empty;
			NGUITools.SetActive(currencyIcon.gameObject, false);
		}

	}

	/// <summary>
	/// Success and the response content are ignored. Every subscribed response redraws the tile
	/// with the inventory lookup turned on.
	/// </summary>
	public void OnUpdate(bool success, WebServiceResponseModel response, DateTime timestamp) {
		UpdateDisplay(true);
	}
	private void SetClassLabel(int upgradeLevel) {
		switch (upgradeLevel) {
		case 1:
			classLabel.text = "[A7A7A7]CLASS I";
			break;
		case 2:
			classLabel.text = "[FFFD45]CLASS II";
			break;
		case 3:
			classLabel.text = "[75FF45]CLASS III";
			break;
		case 4:
			classLabel.text = "[FF7545]CLASS IV";
			break;
		case 5:
			classLabel.text = "[AA76FF]CLASS V";
			break;
		case 6:
			classLabel.text = "[FF2586]CLASS VI";
			break;
		default:
			break;
		}
	}

	private void SetIndicator() {
		GameObject indicator = NGUITools.AddChild(gameObject, indicatorPrefab);
		// UpdateDisplay locates the child by this exact name, so renaming it breaks both its
		// duplicate check and its removal.
		indicator.name = "Inventory Indicator";
		indicator.transform.localScale = new Vector3(80f, 80f, 1f);
	}
	#endregion
}
