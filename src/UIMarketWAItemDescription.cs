/*
 * Market description panel for weapons and armour that shows combat stats, condition and class.
 * For an owned item its two buttons become Repair and Upgrade; for an item not owned they become
 * Purchase buttons priced in credits, cash or aethyr. Navigation registers web responses for
 * purchase, repair and upgrade so that any of them redraws the panel. It also hooks
 * MarketManager's repair and upgrade events so the shared single-item popup opens when they fire.
 * Clicks fill that popup with the item, condition and action before the event shows it.
 */
using UnityEngine;
using System;

public class UIMarketWAItemDescription : UIMarketItemDescription
{
    public static readonly int MAX_WEAPON_LEVEL = 6;
    
    [SerializeField] UILabel condition;
    [SerializeField] UILabel qualityValue;
    [SerializeField] UILabel duelValue;
    [SerializeField] UILabel attackValue;
    [SerializeField] UILabel defenseValue;
    [SerializeField] GameObject rightButton;
    [SerializeField] UILabel rightButtonTitle;
    [SerializeField] UILabel rightCost;
    [SerializeField] UISprite rightSprite;
    [SerializeField] GameObject leftButton;
    [SerializeField] UILabel leftButtonTitle;
    [SerializeField] UILabel leftCost;
    [SerializeField] UISprite leftSprite;
    [SerializeField] UIPanel singlePopup;
    
    /// <summary>
    /// Condition from the last UpdateDisplay, passed to the repair popup so it shows the value the
    /// player saw.
    /// </summary>
    private int mCondition;

    void Start()
    {
    }

    /// <summary>
    /// Ignores success and the response and redraws with an inventory check, so a purchase, repair
    /// or upgrade shows up in the buttons.
    /// </summary>
    public void OnUpdate(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        UpdateDisplay(true);
    }
    
    void OnNavigate()
    {
        // Each handler is added on navigation and removed in OnDismiss, so the panel does not
        // redraw while it is not navigated.
        WebServiceManager.Instance.AddResponseHandler(this.OnUpdate, "Market", "PurchaseItem");
        WebServiceManager.Instance.AddResponseHandler(this.OnUpdate, "Market", "RepairItem");
        WebServiceManager.Instance.AddResponseHandler(this.OnUpdate, "Market", "UpgradeItem");
        MarketManager.Instance.OnRepair += OnResponse;
        MarketManager.Instance.OnUpgrade += OnResponse;
    }

    void OnDismiss()
    {
        WebServiceManager.Instance.RemoveResponseHandler(this.OnUpdate);
        MarketManager.Instance.OnRepair -= OnResponse;
        MarketManager.Instance.OnUpgrade -= OnResponse;
        // Both descriptions are navigated with the window; only the one given an item redraws.
        mItemModel = null;
    }

    /// <summary>
    /// The right button upgrades an owned item and otherwise buys it, using cash when the
    /// purchase price has a cash cost and aethyr if not, the price UpdateDisplay shows on it.
    /// </summary>
    public void OnRightButtonClicked()
    {
        if (mInventoryItemModel != null)
        {
            MarketManager.Instance.Upgrade(mItemModel);
            // The popup is only filled in here; OnResponse shows it when MarketManager raises
            // OnUpgrade, and upgrades pass a condition of 0.
            DDMarketSinglePopup single = singlePopup.GetComponent<DDMarketSinglePopup>();
            single.SingleItem = mItemModel;
            single.Condition = 0;
            single.mThisType = DDMarketSinglePopup.MarketPopupType.Upgrade;
        }
        else
        {
            MarketManager.Instance.Buy(mItemModel, mItemModel.PurchasePrice.HasCashCost ? "cash" : "aethyr");
        }
    }
    
    public void OnLeftButtonClicked()
    {
        if (mInventoryItemModel != null)
        {
            // Repair passes the current condition to the popup, which, as with upgrade, opens from
            // OnResponse.
            MarketManager.Instance.Repair(mItemModel);
            DDMarketSinglePopup single = singlePopup.GetComponent<DDMarketSinglePopup>();
            single.SingleItem = mItemModel;
            single.Condition = mCondition;
            single.mThisType = DDMarketSinglePopup.MarketPopupType.Repair;
        }
        else
        {
            // Without an inventory entry the left button is the credit purchase button, so this
            // branch buys with credits.
            MarketManager.Instance.Buy(mItemModel, "credits");
        }
    }
    
    void OnResponse()
    {
        // Repair and upgrade share this handler, so the action the popup shows comes from the
        // mThisType set at the click.
        NavigationPanel.Navigate(singlePopup, NavigationButton.NavigationType.ShowPanelOnTop);
    }
    
    protected override void UpdateDisplay(bool checkForInventory)
    {
        // Nothing is drawn until an item is set, and OnDismiss clears it, so a redraw after
        // dismissal is skipped.
        if (mItemModel == null)
        {
            return;
        }
        //hide tc description
        NGUITools.SetActive(TCItem, false);
        
        //UpdateDisplay
        base.UpdateDisplay(checkForInventory);
        
        // isValid is true when an inventory entry is present, and it chooses between the
        // repair/upgrade layout and the purchase layout below.
        bool isValid = (inventoryItemModel != null);
        int conditionValue = 0;
        // These defaults describe an item with no inventory entry: level 1 scales stats by 1.0, so
        // base values show unchanged, and the costs stay 0.
        int upgradeLevel = 1;
        int upgradeCost = 0;
        bool isValidUpgrade = false;
        int repairCost = 0;
        bool isValidRepair = false;
        bool useCash = true;
        
        if (mItemModel.IsArmour())
        {
            ArmourModel armourModel = mItemModel as ArmourModel;
            InventoryArmourModel inventoryArmourModel = mInventoryItemModel as InventoryArmourModel;
            
            if (inventoryArmourModel != null)
            {
                conditionValue = inventoryArmourModel.Condition;
                upgradeLevel = inventoryArmourModel.UpgradeLevel;
                
                if (inventoryArmourModel.HasRepairPrice)
                {
                    // When both currencies are priced, the aethyr amount is shown, while useCash
                    // follows only whether a cash cost exists and so picks the repair icon.
                    repairCost = inventoryArmourModel.RepairPrice.HasAethyrCost ? inventoryArmourModel.RepairPrice.AethyrCost : inventoryArmourModel.RepairPrice.CashCost;
                    isValidRepair = true;
                    useCash = inventoryArmourModel.RepairPrice.HasCashCost;
                }
                
                if (inventoryArmourModel.HasUpgradePrice)
                {
                    // The upgrade cost takes the same aethyr-first choice as the repair cost.
                    upgradeCost = inventoryArmourModel.UpgradePrice.HasAethyrCost ? inventoryArmourModel.UpgradePrice.AethyrCost : inventoryArmourModel.UpgradePrice.CashCost;
                    isValidUpgrade = true;
                }
            }
            
            // For armour the duel value is defense and is not scaled, while hunt damage and hunt
            // defense scale with the upgrade level.
            duelValue.text = armourModel.Attributes.HasDuelDefense ? armourModel.Attributes.DuelDefense.Value.ToString() : "0";
            
            if (armourModel.Attributes.HasHuntDamage) {
                attackValue.text = PrintRanges(armourModel.Attributes.HuntDamage.Value, upgradeLevel);
            } else {
                attackValue.text = "0";
            }
            
            defenseValue.text = armourModel.Attributes.HasHuntDefense ? CalculateUpgrade(armourModel.Attributes.HuntDefense.Value, upgradeLevel).ToString() : "0";
        }
        else if (mItemModel.IsWeapon())
        {
            WeaponModel weaponModel = mItemModel as WeaponModel;
            InventoryWeaponModel inventoryWeaponModel = mInventoryItemModel as InventoryWeaponModel;
            
            if (inventoryWeaponModel != null)
            {
                conditionValue = inventoryWeaponModel.Condition;
                upgradeLevel = inventoryWeaponModel.UpgradeLevel;
                
                if (inventoryWeaponModel.HasRepairPrice)
                {
                    repairCost = inventoryWeaponModel.RepairPrice.HasAethyrCost ? inventoryWeaponModel.RepairPrice.AethyrCost : inventoryWeaponModel.RepairPrice.CashCost;
                    isValidRepair = true;
                    useCash = inventoryWeaponModel.RepairPrice.HasCashCost;
                }
                
                if (inventoryWeaponModel.HasUpgradePrice)
                {
                    upgradeCost = inventoryWeaponModel.UpgradePrice.HasAethyrCost ? inventoryWeaponModel.UpgradePrice.AethyrCost : inventoryWeaponModel.UpgradePrice.CashCost;
                    isValidUpgrade = true;
                }
            }
            
            // For weapons the duel value is damage and scales with the level, while hunt defense
            // is shown unscaled.
            duelValue.text = weaponModel.Attributes.HasDuelDamage ? CalculateUpgrade(weaponModel.Attributes.DuelDamage.Value, upgradeLevel).ToString() : "0";
            
            if (weaponModel.Attributes.HasHuntDamage) {
                attackValue.text = PrintRanges(weaponModel.Attributes.HuntDamage.Value, upgradeLevel);
                
            } else {
                attackValue.text = "0";
            }
            
            defenseValue.text = weaponModel.Attributes.HasHuntDefense ? weaponModel.Attributes.HuntDefense.Value.ToString() : "0";
        }
        
        mCondition = conditionValue;
        
        if (isValid)
        {
            NGUITools.SetActive(condition.gameObject, true);
            condition.text = "Condition: " + conditionValue;
            // Red marks any condition below 100.
            condition.color = (conditionValue >= 100) ? Color.white : Color.red;
        }
        else
        {
            NGUITools.SetActive(condition.gameObject, false);
        }
        
        
        if (isValid)
        {
            // Levels 1 to 6 map to coloured class labels; any other level leaves the previous text
            // in place.
            switch (upgradeLevel)
            {
                case 1:
                    qualityValue.text = "[A7A7A7]CLASS I";
                    break;
                case 2: 
                    qualityValue.text = "[FFFD45]CLASS II";
                    break;
                case 3:
                    qualityValue.text = "[75FF45]CLASS III";
                    break;
                case 4:
                    qualityValue.text = "[FF7545]CLASS IV";
                    break;
                case 5:
                    qualityValue.text = "[AA76FF]CLASS V";
                    break;
                case 6:
                    qualityValue.text = "[FF2586]CLASS VI";
                    break;
            }
        }
        else
        {
            // Items without an inventory entry always show class I.
            qualityValue.text = "[A7A7A7]CLASS I";
        }
        
        if (isValid)
        {
            // Repair shows only when there is a repair price above zero; the title, cost and icon
            // are still set while it is hidden.
            NGUITools.SetActive(leftButton, isValidRepair && repairCost > 0);
            leftButtonTitle.text = "Repair";
            leftCost.text = "[75ff45]" + repairCost.ToString();
            if (useCash) {
                leftSprite.spriteName = "icon_cash";
            } else {
                leftSprite.spriteName = "icon_eldercoins";
            }
            // Resizes the sprite to the native size of its new icon.
            leftSprite.MakePixelPerfect();
        }
        else if (mItemModel.PurchasePrice.HasCreditCost)
        {
            NGUITools.SetActive(leftButton, true);
            leftButtonTitle.text = "Purchase";
            leftCost.text = "[ff2586]" + mItemModel.PurchasePrice.CreditCost;
            leftSprite.spriteName = "icon_eldercoins";
            leftSprite.MakePixelPerfect();
            
            // During a tutorial the credit purchase button is passed to UIGreyer.EnableGrey.
            if (SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial)
            {
                UIGreyer.EnableGrey(leftButton, false);
            }
        }
        else
        {
            NGUITools.SetActive(leftButton, false);
        }
        
        if (isValid)
        {
            // Upgrade needs an upgrade price above zero, and the icon is mana for an aethyr price
            // and cash otherwise, matching the amount chosen for upgradeCost.
            NGUITools.SetActive(rightButton, isValidUpgrade && upgradeCost > 0);
            rightButtonTitle.text = "Upgrade";
            rightCost.text = "[45f8ff]" + upgradeCost.ToString();
            
            if (mItemModel.IsArmour())
            {
                InventoryArmourModel inventoryArmourModel = mInventoryItemModel as InventoryArmourModel;
                
                if (inventoryArmourModel != null && inventoryArmourModel.HasUpgradePrice)
                {
                        rightSprite.spriteName = inventoryArmourModel.UpgradePrice.HasAethyrCost ? "icon_mana" : "icon_cash";
                }
            }
            else if (mItemModel.IsWeapon())
            {
                InventoryWeaponModel inventoryWeaponModel = mInventoryItemModel as InventoryWeaponModel;
                
                if (inventoryWeaponModel != null && inventoryWeaponModel.HasUpgradePrice)
                {
                    rightSprite.spriteName = inventoryWeaponModel.UpgradePrice.HasAethyrCost ? "icon_mana" : "icon_cash";
                }
            }
            
            rightSprite.MakePixelPerfect();
        }
        else if (mItemModel.PurchasePrice.HasCashCost)
        {
            // Cash is preferred over aethyr for a purchase, the same order OnRightButtonClicked
            // uses to choose the currency.
            NGUITools.SetActive(rightButton, true);
            rightButtonTitle.text = "Purchase";
            rightCost.text = "[75ff45]" + mItemModel.PurchasePrice.CashCost.ToString();
            rightSprite.spriteName = "icon_cash";
            rightSprite.MakePixelPerfect();
        }
        else if (mItemModel.PurchasePrice.HasAethyrCost)
        {
            NGUITools.SetActive(rightButton, true);
            rightButtonTitle.text = "Purchase";
            rightCost.text = "[45f8ff]" + mItemModel.PurchasePrice.AethyrCost.ToString();
            rightSprite.spriteName = "icon_mana";
            rightSprite.MakePixelPerfect();
        }
        else
        {
            NGUITools.SetActive(rightButton, false);
        }
    }
    
    /// <summary>
    /// Scales a stat by 0.9 plus 0.1 per level and truncates the result: level 1 keeps the value,
    /// and 100 at level 3 gives about 120.
    /// </summary>
    int CalculateUpgrade(int damageValue, int upgradeLevel) {
        float percent = 0.90f + (upgradeLevel * 0.10f);
        float finalDamage = (damageValue * percent);
        
        return (int)finalDamage;
    }
    
    /// <summary>
    /// Shows the stat as a range from 90% to 110% of its base value, with each end scaled like
    /// CalculateUpgrade: 100 at level 1 prints "90-110".
    /// </summary>
    string PrintRanges(int damage, int upgradeLevel) {
        float damageLow = damage * 0.9f;
        float damageHigh = damage * 1.1f;
        float percent = 0.90f + (upgradeLevel * 0.10f);
        int low = (int)(damageLow * percent);
        int high = (int)(damageHigh * percent);
        
        return low.ToString() + "-" + high.ToString();
    }
}
