using UnityEngine;
using Soomla.Store;
using System.Collections.Generic;

public class StoreAssets : IStoreAssets  {
	//
	// Please don't change items ID, 
	// If you want to change, you have to change the item ID in gateway.soom.la and development dashboard
	//
	public const string BAA_CURRENCY_ITEM_ID = "currency_baa";

	public static VirtualCurrency BAA_CURRENCY = new VirtualCurrency(
		"BAA", 											// name
		string.Empty, 									// description
		BAA_CURRENCY_ITEM_ID 							// item id
	);
	
	/// <summary>
	/// Product ids are looked up on the market, and the pack is credited in BAA_CURRENCY_ITEM_ID.
	/// </summary>
	public const string SMALL_PACK_PRODUCT_ID = "DG_BAA_S";
	public static VirtualCurrencyPack SMALL_PACK = new VirtualCurrencyPack(
		"5,000 BAAs", 									// name
		"Get 5,000 BAAs",								// description
		SMALL_PACK_PRODUCT_ID,							// item id
		5000, 											// number of currencies in the pack
		BAA_CURRENCY_ITEM_ID, 							// the currency associated with this pack
		new PurchaseWithMarket(							// purchase type
		    SMALL_PACK_PRODUCT_ID,							// product ID to search for market
			0.99											// price
		)
	);

	public const string MEDIUM_PACK_PRODUCT_ID = "GD_BAA_M";
	public static VirtualCurrencyPack MEDIUM_PACK = new VirtualCurrencyPack(
		"18,000 BAAs", 
		"Get 18,000 BAAs",
		MEDIUM_PACK_PRODUCT_ID,
		18000, 
		BAA_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(
		    MEDIUM_PACK_PRODUCT_ID,
			2.99
		)
	);
	
	public const string LARGE_PACK_PRODUCT_ID = "GD_BAA_L";
	public static VirtualCurrencyPack LARGE_PACK = new VirtualCurrencyPack(
		"30000 BAAs", 
		"Get 30,000 BAAs",
		LARGE_PACK_PRODUCT_ID,
		30000, 
		BAA_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(	
		    LARGE_PACK_PRODUCT_ID,
			4.99
		)
	);

	/// <summary>
	/// The general category lists the item id "baa", not the currency id "currency_baa".
	/// </summary>
	public const string BAA_ITEM_ID = "baa";
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
		"General", new List<string>(new string[] {BAA_ITEM_ID})
	);

	/**	
	 *	IStoreAssets implementations..
	 */
	
	public int GetVersion () {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{BAA_CURRENCY};
	}
	
	public VirtualGood[] GetGoods() {
		return new VirtualGood[0];
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{SMALL_PACK, MEDIUM_PACK, LARGE_PACK};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{GENERAL_CATEGORY};
	}
	
	public NonConsumableItem[] GetNonConsumableItems() {
		return new NonConsumableItem[0];
	}
}
