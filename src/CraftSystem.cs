/*
 * Keeps a fixed, static table of recipes and finds the one that makes a given item. The table
 * exists before any instance does, but other code reaches findDefForItem through the instance that
 * Init stores in Singleton. Init does no other work than marking the system as loaded.
 */
using UnityEngine;

//holds the crafting recipes
public class CraftSystem : ISystem
{
	/// <summary>
	/// Null until Init has run on this instance.
	/// </summary>
	public static CraftSystem Singleton;

	//no recipe may contain its own result, directly or through others (ItemSystem.getGoldValue recurses)
	static readonly CraftableDef[] defs =
	{
		new CraftableDef(ItemType.Rope, new[] { ItemType.Leaves }, new[] { 3 }),
		new CraftableDef(ItemType.EmptyMug, new[] { ItemType.Scrap }, new[] { 2 }),
		new CraftableDef(ItemType.Nails, new[] { ItemType.Scrap }, new[] { 1 }),
		new CraftableDef(ItemType.FishingRod, new[] { ItemType.Rope, ItemType.Plank }, new[] { 2, 2 }),
		new CraftableDef(ItemType.WaterPurifier, new[] { ItemType.Plank, ItemType.Scrap }, new[] { 4, 3 }),
		new CraftableDef(ItemType.Cooker, new[] { ItemType.Plank, ItemType.Scrap }, new[] { 4, 4 }),
		new CraftableDef(ItemType.Hammer, new[] { ItemType.Plank, ItemType.Scrap, ItemType.Rope }, new[] { 2, 2, 1 }),
		new CraftableDef(ItemType.Axe, new[] { ItemType.Plank, ItemType.Scrap, ItemType.Rope }, new[] { 2, 3, 1 }),
		new CraftableDef(ItemType.Spear, new[] { ItemType.Plank, ItemType.Scrap }, new[] { 3, 1 }),
		new CraftableDef(ItemType.Crowbar, new[] { ItemType.Scrap }, new[] { 5 }),
		new CraftableDef(ItemType.SeedPot, new[] { ItemType.Plank, ItemType.Leaves }, new[] { 4, 4 }),
		new CraftableDef(ItemType.PalmBox, new[] { ItemType.Plank, ItemType.Leaves }, new[] { 6, 2 }),
		new CraftableDef(ItemType.Torch, new[] { ItemType.Plank, ItemType.Leaves, ItemType.Rope }, new[] { 1, 2, 1 }),
		new CraftableDef(ItemType.StandingTorch, new[] { ItemType.Torch, ItemType.Plank }, new[] { 1, 2 }),
		new CraftableDef(ItemType.Chest, new[] { ItemType.Plank, ItemType.Nails }, new[] { 6, 2 }),
		new CraftableDef(ItemType.Table, new[] { ItemType.Plank, ItemType.Nails }, new[] { 4, 2 }),
		new CraftableDef(ItemType.Chair, new[] { ItemType.Plank, ItemType.Nails }, new[] { 3, 2 }),
		new CraftableDef(ItemType.Bench, new[] { ItemType.Plank, ItemType.Nails }, new[] { 4, 3 }),
		new CraftableDef(ItemType.Bed, new[] { ItemType.Plank, ItemType.Leaves, ItemType.Nails }, new[] { 6, 6, 4 }),
	};

	/// <summary>
	/// CoreGameplay calls this once during its first Update pass over the systems.
	/// </summary>
	public override void Init()
	{
		Singleton = this;
		// The recipe table is static, so the system counts as loaded as soon as Init runs.
		IsLoaded = true;
	}

	//the recipe that makes t, or null when t is not craftable
	public CraftableDef findDefForItem(ItemType t)
	{
		// This is a linear scan in table order, so the first recipe with a matching result is the
		// one returned. For example, Hammer matches the seventh entry and needs 2 Plank, 2 Scrap
		// and 1 Rope.
		foreach (CraftableDef d in defs)
		{
			if (d.result == t)
				return d;
		}
		// Raw materials such as Plank, Leaves and Scrap reach this line, because no recipe lists
		// them as its result.
		return null;
	}
}
