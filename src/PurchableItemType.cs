/// <summary>
/// Real-money offers a PurchableItem carries: gold packs and premium maps.
/// </summary>
public enum PurchableItemType
{
	GoldPack1,
	GoldPack2,
	GoldPack3,
	GoldPack4,
	GoldPack5,
	GoldPack6,
	GoldPack7,
	GoldPack8,
	PremiumMap1,
	PremiumMap2,
	PremiumMap3
}
