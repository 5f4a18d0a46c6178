/*
 * Sends market requests for repairing, upgrading, buying, selling and using items, converting
 * currency and raising item limits, and turns their responses into events. Most handlers first
 * pass the response to PlayerManager.SerializePlayer, whether or not the call succeeded, then
 * raise their event only on success. Currency pack purchases go through MobageManager first. Its
 * success callback sends FinishCurrencyPurchase with the transaction id, and that response raises
 * OnPurchaseCurrencyPack(true); its error callback raises it with false. GetItems filters the
 * static item table by exact type and a level cap derived from the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarketManager : SingletonMonoBehaviour<MarketManager>
{
    #region Delegates

    public delegate void OnPurchaseCurrencyPackDelegate(bool success);

    /// <summary>
    /// Carries false when the purchase flow reports an error, and true only after the server
    /// confirms the transaction.
    /// </summary>
    public event OnPurchaseCurrencyPackDelegate OnPurchaseCurrencyPack;

    public delegate void PurchaseBattleItemResponseDelegate(InventoryTacticalItemModel lootItem);

    public event PurchaseBattleItemResponseDelegate OnPurchaseBattleItem;

    public delegate void RepairAllResponseDelegate(RepairAllModel repairAll);

    public event RepairAllResponseDelegate OnRepairAll;

    public delegate void RepairResponseDelegate();

    public event RepairResponseDelegate OnRepair;

    public delegate void UpgradeResponseDelegate();

    public event UpgradeResponseDelegate OnUpgrade;

    public delegate void UseResponseDelegate();

    public event UseResponseDelegate OnUse;

    public delegate void ConvertCurrencyDelegate();

    public event ConvertCurrencyDelegate OnConvertCurrency;

    public delegate void UpgradeItemLimitDelegate();

    public event UpgradeItemLimitDelegate OnUpgradeItemLimit;


    #endregion

    /// <summary>
    /// Besides the web-service handlers, subscribes to the two purchase callbacks from
    /// MobageManager; nothing in this class unsubscribes them.
    /// </summary>
    protected override void Init()
    {
        WebServiceManager.Instance.AddResponseHandler(RepairItemResponce, "Market", "RepairItem");
        WebServiceManager.Instance.AddResponseHandler(UpgradeItemResponce, "Market", "UpgradeItem");
        WebServiceManager.Instance.AddResponseHandler(UseItemResponse, "Market", "UseItem");
        WebServiceManager.Instance.AddResponseHandler(PurchaseItemResponce, "Market", "PurchaseItem");
        WebServiceManager.Instance.AddResponseHandler(SellItemResponce, "Market", "SellItem");
        WebServiceManager.Instance.AddResponseHandler(RepairAllResponce, "Market", "RepairAll");
        WebServiceManager.Instance.AddResponseHandler(OnRefreshInventory, "Market", "RefreshInventory");
        WebServiceManager.Instance.AddResponseHandler(FinishCurrencyPurchaseHandler, "Market", "FinishCurrencyPurchase");
        WebServiceManager.Instance.AddResponseHandler(ConvertCurrencyHandler, "Market", "ConvertCurrency");
        WebServiceManager.Instance.AddResponseHandler(UpgradeItemLimitHandler, "Market", "UpgradeItemLimit");

        MobageManager.Instance.OnPurchaseCurrencyPack += OnMobagePurchaseCurrencyPack;
        MobageManager.Instance.OnPurchaseCurrencyPackError += OnMobagePurchaseCurrencyPackError;
    }

    private void OnMobagePurchaseCurrencyPack(Mobage.Transaction transaction)
    {
        // The method field is always debit; the server's reply goes to
        // FinishCurrencyPurchaseHandler.
        WebServiceManager.Instance.CallWebService("Market", "FinishCurrencyPurchase",
            "tx_id", transaction.transactionId,
            "method", "debit");
    }

    private void OnMobagePurchaseCurrencyPackError()
    {
        if (OnPurchaseCurrencyPack != null)
        {
            OnPurchaseCurrencyPack(false);
        }
    }

    // List of Items that would be available in the Market
    public List<ItemModel> GetItems<T>() where T : ItemModel
    {
        List<ItemModel> itemList = new List<ItemModel>();
        int playerLvl;
        // The cap is the player's level plus the MARKET_ARMOUR_LEVEL_DIFF parameter. Example:
        // level 12 with a parameter of 3 lists items up to level 15. With no current player, the
        // 9999 cap lets items of nearly any level through.
        if (PlayerManager.Instance.CurrentPlayer != null)
             playerLvl = PlayerManager.Instance.CurrentPlayer.Level + GameDataManager.Instance.GameParameterDict["MARKET_ARMOUR_LEVEL_DIFF"].IntValue;
        else
            playerLvl = 9999;

        foreach(ItemModel item in GameDataManager.Instance.ItemDict.Values)
        {
            // Exact type comparison, so items whose runtime type is a subclass of T are not
            // included.
            if (item.GetType() == typeof(T) && item.Level <= playerLvl)
            {
                itemList.Add(item);
            }
        }

        return itemList;
    }

    // Buy a CurrencyPack from the list of currency pack in the game
    public void PurchaseCurrencyPack(CurrencyPackModel currencyPack)
    {
        MobageManager.Instance.PurchaseCurrencyPack(currencyPack);
    }

    // Buy a CurrencyPack by its id
    public void PurchaseCurrencyPackById(string id)
    {
        MobageManager.Instance.PurchaseCurrencyPackById(id);
    }


    // Repair Item
    public void Repair(ItemModel item)
    {
        WebServiceManager.Instance.CallWebService("Market", "RepairItem",
            "item_id", item.Id);
    }

    // Upgrade Item
    public void Upgrade(ItemModel item)
    {
        WebServiceManager.Instance.CallWebService("Market", "UpgradeItem",
            "item_id", item.Id);
    }

    // Buy an item
    public void Buy(ItemModel item, string currency)
    {
        Buy(item, currency, 1);
    }

    // Buy an item
    public void Buy(ItemModel item, string currency, int qty)
    {
        // The currency string is passed through unchanged as currency_id.
        WebServiceManager.Instance.CallWebService("Market", "PurchaseItem",
            "item_id", item.Id,
            "quantity", qty.ToString(),
            "currency_id", currency);
    }

    // Sell an item
    public void Sell(ItemModel item, int quantity)
    {
        WebServiceManager.Instance.CallWebService("Market", "SellItem",
            "item_id", item.Id,
            "quantity", quantity.ToString());
    }

    public void Use(ItemModel item, int quantity)
    {
        WebServiceManager.Instance.CallWebService("Market", "UseItem",
            "item_id", item.Id,
            "quantity", quantity.ToString());
    }

    // Repair all the items the player owns
    public void RepairAll()
    {
        WebServiceManager.Instance.CallWebService("Market", "RepairAll");
    }

    public void RefreshInventory()
    {
        WebServiceManager.Instance.CallWebService("Market", "RefreshInventory");
    }

    public void ConvertCurrency(string fromCurrency, string toCurrency, int amount)
    {
        // The amount is sent as a decimal string; the handler raises OnConvertCurrency without
        // reading the response.
        WebServiceManager.Instance.CallWebService("Market", "ConvertCurrency",
            "from_currency", fromCurrency,
            "to_currency", toCurrency,
            "amount", amount.ToString());
    }

    public void UpgradeItemLimit(string itemId)
    {
        // Takes the item id as a string directly, unlike the item calls above, which take an
        // ItemModel.
        WebServiceManager.Instance.CallWebService("Market", "UpgradeItemLimit",
            "item_id", itemId);
    }

    /// <summary>
    /// A failed finish call raises nothing, so listeners hear neither true nor false in that case.
    /// </summary>
    private void FinishCurrencyPurchaseHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnPurchaseCurrencyPack != null)
            {
                OnPurchaseCurrencyPack(true);
            }
        }
    }

    private void OnRefreshInventory(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        // Ignores the success flag and only reserializes the player from the response.
        PlayerManager.Instance.SerializePlayer(response, timestamp, false);
    }

    private void RepairItemResponce(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        // Player state is updated from the response before the success check, so it is applied
        // even when the repair failed.
        PlayerManager.Instance.SerializePlayer(response, timestamp, false);
        if (success)
        {
            if (OnRepair != null)
            {
                OnRepair();
            }
        }
    }

    private void UpgradeItemResponce(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        PlayerManager.Instance.SerializePlayer(response, timestamp, false);
        if (success)
        {
            if (OnUpgrade != null)
            {
                OnUpgrade();
            }
        }
        
    }

    private void UseItemResponse(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        PlayerManager.Instance.SerializePlayer(response, timestamp, false);
        if (success)
        {
            if (OnUse != null)
            {
                OnUse();
            }
        }
    }
 
    private void PurchaseItemResponce(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        PlayerManager.Instance.SerializePlayer(response, timestamp, false);
        if (success)
        {
            // Only tactical items are reported to listeners; other purchases update the player
            // through SerializePlayer and raise no event.
            InventoryItemModel newItem = InventoryItemModel.SerializeItem(response, timestamp);
            if (newItem.IsTactical())
            {
                if (OnPurchaseBattleItem != null)
                {
                    OnPurchaseBattleItem((InventoryTacticalItemModel)newItem);
                }
            }
        }

    }

    private void SellItemResponce(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        PlayerManager.Instance.SerializePlayer(response, timestamp, false);
        if (success)
        {
            GenericPopup.Show("Item Sold", "True", null);
        }
    }

    private void RepairAllResponce(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        Debug.Log(this + " OnRepairAll - response reaction.");
        if (success)
        {
            // A new RepairAllModel is built for each response. The player is not reserialized
            // here, unlike the single-item repair.
            RepairAllModel responseModel = new RepairAllModel();
            responseModel.SerializeFrom(response, timestamp);

            if (OnRepairAll != null)
            {
                OnRepairAll(responseModel);
            }
        }
    }

    private void ConvertCurrencyHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnConvertCurrency != null)
            {
                OnConvertCurrency();
            }
        }
    }

    private void UpgradeItemLimitHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnUpgradeItemLimit != null)
            {
                OnUpgradeItemLimit();
            }
        }
    }
}
