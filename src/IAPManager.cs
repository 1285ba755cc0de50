/*
 * Registers eight consumable gold packs, three non-consumable premium maps and one ad removal with
 * Unity's purchasing service when the object starts. OnInitialized then stores the controller and
 * extensions that the service hands back. Until that happens, buying or restoring only shows a
 * notification. ProcessPurchase tells products apart by id and turns the number after a prefix
 * into an array index.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: starts the platform's purchasing service with the game's products, buys and restores
/// through it, and delivers what a paid purchase brings.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
	// Gold given by rft.gold_pack_1 .. rft.gold_pack_8
	public static readonly int[] GoldPackSizes = { 50, 120, 250, 550, 1200, 2500, 6500, 14000 };

	const string GoldPackPrefix = "rft.gold_pack_";
	const string PremiumMapPrefix = "rft.premium_map_";
	// rft.premium_map_1 .. 3, in the order UIGamePlayMain.MapAnticheat names them
	static readonly string[] PremiumMaps = { "Premium_Big_Villa", "Premium_Raft_House", "Premium_Cozy_Home" };
	const string RemoveAdsId = "rft.remove__ads";

	IStoreController controller;
	IExtensionProvider extensions;

	void Start ()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		for (int i = 1; i <= GoldPackSizes.Length; i++)
			builder.AddProduct (GoldPackPrefix + i, ProductType.Consumable);
		for (int i = 1; i <= 3; i++)
			builder.AddProduct (PremiumMapPrefix + i, ProductType.NonConsumable);
		builder.AddProduct (RemoveAdsId, ProductType.NonConsumable);
		UnityPurchasing.Initialize (this, builder);
	}

	public void BuyProductID (string productId)
	{
		// Before OnInitialized the controller is null, and an unknown id makes WithID return null;
		// both cases end in the notice.
		Product product = controller == null ? null : controller.products.WithID (productId);
		if (product == null || !product.availableToPurchase) {
			UIGamePlayMain.Singleton.API_ShowNotification ("The store is not available right now, try again later!");
			return;
		}
		controller.InitiatePurchase (product);
	}

	public void RestorePurchases ()
	{
		if (extensions == null) {
			UIGamePlayMain.Singleton.API_ShowNotification ("The store is not available right now, try again later!");
			return;
		}
		// The result is only logged; the restored products come back through ProcessPurchase.
		extensions.GetExtension<IAppleExtensions> ().RestoreTransactions (result => Debug.Log ("RestorePurchases: " + result));
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		this.extensions = extensions;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason reason)
	{
		UIGamePlayMain.Singleton.API_ShowNotification ("Purchase failed: " + reason + ".");
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		string id = e.purchasedProduct.definition.id;
		// The exact id is tested first, then the prefixes. An id that matches none of them still
		// gets the completion notice.
		if (id == RemoveAdsId) {
			UIGamePlayMain.Singleton.RemoveAds ();
			UIGamePlayMain.Singleton.checkAndHideRemoveAdsBtn ();
		} else if (id.StartsWith (GoldPackPrefix, StringComparison.Ordinal)) {
			// For rft.gold_pack_3 the suffix is 3, giving index 2 and 250 gold.
			Main.GiveGold (GoldPackSizes [int.Parse (id.Substring (GoldPackPrefix.Length)) - 1]);
		} else if (id.StartsWith (PremiumMapPrefix, StringComparison.Ordinal)) {
			// the key MapAnticheat reads before the map loads
			PlayerPrefs.SetInt (Main.GetMD5Hash (PremiumMaps [int.Parse (id.Substring (PremiumMapPrefix.Length)) - 1] + "_i256"), 1);
		}
		UIGamePlayMain.Singleton.API_ShowNotification ("Purchase completed!");
		// Complete tells the purchasing service that the purchase was delivered, so it is not
		// handed to ProcessPurchase again.
		return PurchaseProcessingResult.Complete;
	}
}
