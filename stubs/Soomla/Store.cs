// Stand-in for the in-app store SDK (namespace Soomla.Store). There is no app store here: the
// market always answers unpaid (the purchase is cancelled); only a test's own call can make it pay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
        NonConsumableItem[] GetNonConsumableItems();
    }

    public abstract class VirtualItem
    {
        public string Name, Description, ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public string ProductId;
        public double Price;

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public abstract class NonConsumableItem : PurchasableVirtualItem
    {
        protected NonConsumableItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public string Name;
        public List<string> ItemIds;

        public VirtualCategory(string name, List<string> itemIds)
        {
            Name = name;
            ItemIds = itemIds;
        }
    }

    public static class SoomlaStore
    {
        internal static IStoreAssets assets;

        public static void Initialize(IStoreAssets storeAssets)
        {
            assets = storeAssets;
            Debug.Log("store initialized with " + storeAssets.GetCurrencyPacks().Length + " packs");
        }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string> OnItemPurchased;
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static Action<string> OnUnexpectedErrorInStore;
    }

    public static class StoreInventory
    {
        // Set by a test alone: no start, setting or host command reaches it.
        internal static bool marketPays;

        /// <summary>Finds the pack among the kept assets and asks the market for it.</summary>
        public static void BuyItem(string itemId)
        {
            VirtualCurrencyPack pack = null;
            if (SoomlaStore.assets != null)
                pack = Array.Find(SoomlaStore.assets.GetCurrencyPacks(), p => p.ItemId == itemId);
            if (pack == null) {
                // An unknown id is logged and passed to OnUnexpectedErrorInStore in this stub,
                // where the SDK throws VirtualItemNotFoundException.
                Debug.Log("store error: no item " + itemId);
                if (StoreEvents.OnUnexpectedErrorInStore != null)
                    StoreEvents.OnUnexpectedErrorInStore("no item " + itemId);
                return;
            }
            Debug.Log("store asks the market for " + itemId + ": " + (marketPays ? "paid" : "unpaid"));
            if (marketPays) {
                if (StoreEvents.OnItemPurchased != null)
                    StoreEvents.OnItemPurchased(pack, "");
            } else if (StoreEvents.OnMarketPurchaseCancelled != null) {
                StoreEvents.OnMarketPurchaseCancelled(pack);
            }
        }
    }
}
