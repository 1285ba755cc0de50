/*
 * Publishes the MainSystem singleton and routes purchase requests to the in-app purchase handler
 * on CoreGameplay.
 */
using UnityEngine;

public class MainSystem : ISystem
{
	public static MainSystem Singleton;

	public override void Init ()
	{
		Singleton = this;
		IsLoaded = true;
	}

    /// <summary>
    /// Each of the eight gold packs and three premium maps is sent under its own product
    /// identifier. Any other PurchableItemType falls through every branch and starts no purchase.
    /// CoreGameplay.Singleton must be set before this is called.
    /// </summary>
    public void BuyIap(PurchableItem iap)
    {
        if (iap.PurchType == PurchableItemType.GoldPack1)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_1");
        else if (iap.PurchType == PurchableItemType.GoldPack2)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_2");
        else if (iap.PurchType == PurchableItemType.GoldPack3)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_3");
        else if (iap.PurchType == PurchableItemType.GoldPack4)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_4");
        else if (iap.PurchType == PurchableItemType.GoldPack5)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_5");
        else if (iap.PurchType == PurchableItemType.GoldPack6)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_6");
        else if (iap.PurchType == PurchableItemType.GoldPack7)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_7");
        else if (iap.PurchType == PurchableItemType.GoldPack8)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.gold_pack_8");

        else if (iap.PurchType == PurchableItemType.PremiumMap1)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.premium_map_1");
        else if (iap.PurchType == PurchableItemType.PremiumMap2)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.premium_map_2");
        else if (iap.PurchType == PurchableItemType.PremiumMap3)
            CoreGameplay.Singleton.iaps.BuyProductID("rft.premium_map_3");
    }
}
