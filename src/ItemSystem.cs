/*
 * Keeps the catalogue of item names and descriptions, prices items in gold, and keeps loose items
 * drifting in from behind the raft. Init fills the static ItemInfos table, publishes Singleton and
 * seeds the water with floating items. Each frame, Update drives updateFloatingItems, which counts
 * down a timer and spawns clusters through spawnNextFloatingItem. Those items are placed relative
 * to the raft bounds held by BuildSystem. The static helpers translate between placeable item
 * types, their prefabs on PlayerSystem, and the script components that identify a placed object.
 */
using System.Collections.Generic;
using UnityEngine;

//System keeps track of all loose and placed items in the game
public class ItemSystem : ISystem
{
	public static ItemSystem Singleton;

	public GameObject[] itemPrefabs;

	/// <summary>
	/// Seconds left before the next spawn wave. It starts at zero, so the first updateFloatingItems
	/// call spawns at once.
	/// </summary>
	float timeUntilNextItem;

	/// <summary>
	/// Flow direction of the water. Spawn positions and the per-frame drift are both built from it.
	/// </summary>
	Vector3 waterDirection = new Vector3(0, 0, 1);
	float waterSpeed = 0.5f;

	//Dictionary is filled inside the ItemSystems's Init()
	public static Dictionary<ItemType, ItemInfo> ItemInfos = new Dictionary<ItemType, ItemInfo>();

    /// <summary>
    /// Returns null for any type Init did not register, such as Barrel, so callers must check
    /// before reading the info.
    /// </summary>
    public static ItemInfo API_GetItemInfo(ItemType item)
    {
        if(ItemInfos.ContainsKey(item))
        {
            return ItemInfos[item];
        }
        return null;
    }

    /// <summary>
    /// Raw materials and raw or cooked food have fixed prices. Any other type with a crafting
    /// recipe costs the sum of its components, each priced recursively, and a type with no recipe
    /// is worth 15. For example, a recipe needing 2 Plank and 3 Leaves would be worth 2*4 + 3*3 =
    /// 17.
    /// </summary>
    public int getGoldValue(ItemType t)
    {
        CraftableDef d = CraftSystem.Singleton.findDefForItem(t);

        if (t == ItemType.Plank)
            return 4;
        if (t == ItemType.Leaves)
            return 3;
        if (t == ItemType.Scrap)
            return 4;

        if (t == ItemType.Potato ||
            t == ItemType.CodFish ||
            t == ItemType.TenchFish)
            return 4;
        if (t == ItemType.CookedPotato ||
            t == ItemType.CookedCodFish ||
            t == ItemType.CookedTenchFish)
            return 6;

        int val = 0;
        if (d != null) //item is craftable, return sum of its components
        {
            // reqCnts and reqTypes are parallel arrays read at the same index. The recursion stops
            // at fixed-price or recipe-less types.
            for (int i = 0; i < d.reqCnts.Length;i++)
            {
                val += d.reqCnts[i] * getGoldValue(d.reqTypes[i]);
            }
        }
        else //other stuff
        {
            val = 15;
        }
        return val;
    }

    /// <summary>
    /// ItemInfos is static and filled with Add, so a second Init on a table that already holds
    /// these keys throws on the first duplicate. BuildSystem.Singleton must already be set, because
    /// the final resetFloatingItems call reads its raft bounds.
    /// </summary>
    public override void Init ()
	{
        ItemInfos.Add(ItemType.Cooker, new ItemInfo("Cooker","Best way to cook your fishes and potatoes."));
        ItemInfos.Add(ItemType.WaterPurifier, new ItemInfo("Water Purifier", "Purify salt water from ocean to make it drinkable."));
        ItemInfos.Add(ItemType.Hammer, new ItemInfo("Hammer", "Use this to expand your raft, build walls, stairs and much more."));
        ItemInfos.Add(ItemType.Hook, new ItemInfo("Hook", "Use this to grab more items from ocean."));
        ItemInfos.Add(ItemType.Spear, new ItemInfo("Spear", "Use this to scare the shark."));
        ItemInfos.Add(ItemType.Axe, new ItemInfo("Axe", " Use this to destroy stuff."));
        ItemInfos.Add(ItemType.Rope, new ItemInfo("Rope", "Very useful when crafting other things."));
        ItemInfos.Add(ItemType.EmptyMug, new ItemInfo("Mug", "Fill it with water and use on the water purifier."));
        ItemInfos.Add(ItemType.FishingRod, new ItemInfo("Fishing Rod", "Use this to catch some fishes and eat them."));
        ItemInfos.Add(ItemType.Leaves, new ItemInfo("Leaves", "Use them to craft the rope."));
        ItemInfos.Add(ItemType.Plank, new ItemInfo("Plank", "Useful when building many things."));
        ItemInfos.Add(ItemType.SaltWaterMug, new ItemInfo("Salt water", "Use this on water purifier to get drinkable water."));
        ItemInfos.Add(ItemType.DrinkableWaterMug, new ItemInfo("Water", "Drink the water when you're thirsty."));
        ItemInfos.Add(ItemType.Potato, new ItemInfo("Potato", "Use this on cooker, plant this in seedbox or eat it raw."));
        ItemInfos.Add(ItemType.SeedPot, new ItemInfo("Seedbox", "Plant here some raw potatoes and let them grow."));
        ItemInfos.Add(ItemType.CookedPotato, new ItemInfo("Cooked potato", "Cooked potato is very good to eat."));
        ItemInfos.Add(ItemType.Scrap, new ItemInfo("Scrap", "Use this to craft mug and many other things."));
        ItemInfos.Add(ItemType.CookedCodFish, new ItemInfo("Cooked cod fish", "Cooked fish is very good to eat."));
        ItemInfos.Add(ItemType.CodFish, new ItemInfo("Cod fish", "Use this on cooker or eat it raw."));
        ItemInfos.Add(ItemType.CookedTenchFish, new ItemInfo("Cooked tench fish", "Cooked fish is very good to eat."));
        ItemInfos.Add(ItemType.TenchFish, new ItemInfo("Tench fish", "Use this on cooker or eat it raw."));

        ItemInfos.Add(ItemType.Seeds, new ItemInfo("Palm seeds", "Use them to plant a palm tree."));
        ItemInfos.Add(ItemType.PalmBox, new ItemInfo("Palmbox", "Plant palm seeds here so they can grow."));
        ItemInfos.Add(ItemType.Nails, new ItemInfo("Nails", "Useful when crafting more special things like furniture."));
        ItemInfos.Add(ItemType.Crowbar, new ItemInfo("Crowbar", "Might come in handy in many cases."));
        ItemInfos.Add(ItemType.Torch, new ItemInfo("Torch", "Good source of light, very useful at the night."));
        ItemInfos.Add(ItemType.StandingTorch, new ItemInfo("Standing Torch", "Good source of light, very useful at the night."));
        ItemInfos.Add(ItemType.Chest, new ItemInfo("Chest", "Best way to store your items on the raft."));

        ItemInfos.Add(ItemType.Table, new ItemInfo("Table", "Looks nice next to chair."));
        ItemInfos.Add(ItemType.Chair, new ItemInfo("Chair", "Looks nice next to table."));
        ItemInfos.Add(ItemType.Bench, new ItemInfo("Bench", "Looks nice next to table."));
        ItemInfos.Add(ItemType.Bed, new ItemInfo("Bed", "Sleep here to regenerate your health and pass some time."));

        Singleton = this;
        IsLoaded = true;
		resetFloatingItems ();
	}

	//clears all floating items and spawns a fresh set of them on the water
	public void resetFloatingItems()
	{
		//first clear all floating items
		GameObject[] items = GameObject.FindGameObjectsWithTag ("Items");
		// Only objects tagged Items that also carry an Item component are destroyed; other tagged
		// objects stay.
		foreach (GameObject go in items) {
			Item i = go.GetComponent<Item> ();
			if (i != null) {
				Destroy (i.gameObject);
			}
		}


		// Fifteen items are shifted from -50 to 50 units along the current from the back spawn
		// line, so a fresh map starts with items spread over the water rather than in one row.
		for (int i = 0; i < 15; i++) {
			float v = Random.RandomRange (-50, 50f);
			spawnNextFloatingItem (v, 0);
		}

	}

	/// <summary>
	/// Plank, Rope, Leaves and Scrap report false; every other type, including None, reports true.
	/// </summary>
	public static bool isItemUseable(ItemType t)
	{
		if (t == ItemType.Plank)
			return false;
		if (t == ItemType.Rope)
			return false;
		if (t == ItemType.Leaves)
			return false;
		if (t == ItemType.Scrap)
			return false;
		return true;
	}

	/// <summary>
	/// ofsAlong shifts the item along the current and ofsCross sideways, on top of a random
	/// sideways position.
	/// </summary>
	public void spawnNextFloatingItem( float ofsAlong =0.0f, float ofsCross=0.0f)
	{
		GameObject chosen = null;

		// Up to five random prefabs are drawn. A Barrel or FloatingWoodenBox is kept with only a
		// 25% chance per draw, while any other type is kept at once, which makes those two rarer.
		// If all five draws are rejected, the last one drawn is used anyway.
		int tries = 5;
		while (tries > 0) {
			tries--;
			int id = Random.RandomRange (0, itemPrefabs.Length);
			chosen = itemPrefabs [id];
			Item itm = chosen.GetComponent<Item> ();
			if (itm.type == ItemType.Barrel) {
				if (Random.Range (0, 100) < 25)
					break;
			} else if (itm.type == ItemType.FloatingWoodenBox) {
				if (Random.Range (0, 100) < 25)
					break;
			} else
				break;
		}

		if (chosen == null) {
			return;
		}

		// With the water flowing along +Z, up crossed with it gives +X, the axis across the
		// current.
		Vector3 v = Vector3.Cross (Vector3.up, waterDirection);
		v.Normalize ();
		float lngX = BuildSystem.Singleton.maxX;
		float smlX = BuildSystem.Singleton.minX;
		// Sideways positions reach 5 units beyond the raft on each side. For bounds -3 and 7, the
		// item lands between -8 and 12.
		lngX += 5;
		smlX -= 5;

		float x = Random.RandomRange (smlX, lngX);
		GameObject obj = GameObject.Instantiate (chosen);

		// Items start 10 units behind the raft's rear edge. With minZ of -4 and no offsets, the
		// item sits at z = -14, with x being the random sideways value.
		float BackZ = BuildSystem.Singleton.minZ-10;

		obj.transform.position = waterDirection * BackZ + v * x + waterDirection*ofsAlong + v * ofsCross;
		obj.transform.rotation = Quaternion.Euler (-90, Random.Range (0f, 360f), 0);
	}

	public void removeItemFromList(GameObject g)
	{
		
	}
	/// <summary>
	/// Water displacement for the current frame. With dt of 0.02 it is (0, 0, 0.01).
	/// </summary>
	public Vector3 frameDrift;
	//called from Update(), spawns new items sometimes
	public void updateFloatingItems(float dt)
	{
		//water drift for this frame
		frameDrift = waterSpeed * waterDirection * dt;

		//spawn floating items
		timeUntilNextItem -= dt;
		if (timeUntilNextItem < 0) {
			// Range with int arguments excludes the upper bound, so count is 0 to 4. Cases 0 to 3
			// spawn clusters of 2, 3, 4 and 5 items within about one unit of a centre item, and 4
			// spawns a single item.
			int count = Random.Range (0, 5);

            if (count == 0)
            {
                spawnNextFloatingItem(Random.Range(0.5f, 1.0f), Random.Range(0.5f, 1.0f));
                spawnNextFloatingItem(0f, 0f);
            }
			else if(count == 1)
            {
                spawnNextFloatingItem(Random.Range(0.2f, 1.0f), Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-Random.Range(0.2f, 1.0f), -Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(0f, 0f);
            }
			else if(count == 2)
            {
                spawnNextFloatingItem(Random.Range(0.2f, 1.0f), Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-Random.Range(0.2f, 1.0f), -Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(0f, 0f);
                spawnNextFloatingItem(Random.Range(0.2f, 1.0f), -Random.Range(0.2f, 1.0f));
            }
            else if (count == 3)
            {
                spawnNextFloatingItem(Random.Range(0.2f, 1.0f), Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-Random.Range(0.2f, 1.0f), -Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(0f, 0f);
                spawnNextFloatingItem(Random.Range(0.2f, 1.0f), -Random.Range(0.2f, 1.0f));
                spawnNextFloatingItem(-Random.Range(0.5f, 1.0f), Random.Range(0.2f, 1.0f));
            }
            else
            {
                spawnNextFloatingItem(0f, 0f);
            }

            // Once the raft has more than 30 built pieces, the wait is 15 to 30 seconds times the
            // difficulty multiplier, so 30 to 60 seconds at a stored difficulty of 1. Otherwise,
            // or before BuildSystem is set, it is 10 to 30 seconds.
            if (BuildSystem.Singleton != null && BuildSystem.Singleton.build.Count > 30)
			{
				timeUntilNextItem = Random.Range (15.0f, 30f)*Main.GetDifficulityInterpreted ();
			}
			else 
			{
				timeUntilNextItem = Random.Range (10f, 30f);
			}
		}
	}

	//update is called each frame and system handles water direction moving and spawning next items
	public void Update ()
	{
		updateFloatingItems (Time.deltaTime);
	}


    //------------------ static functions ----------------------------


    public static GameObject createItemOfType(ItemType it)
    {
        // Only placeable types have prefabs. Anything else is logged and returns null, so callers
        // must check the result.
        GameObject prefab = findPrefabForItemType(it);
        if (prefab == null)
        {
            Debug.Log("createItemOfTypeAt: Failed to find prefab for " + it);
            return null;
        }

        GameObject o = GameObject.Instantiate(prefab);

        PlayerSystem.Singleton.createdObjects.Add(o);

        return o;
    }

    /// <summary>
    /// Covers exactly ten placeable types, whose prefabs are fields of PlayerSystem.Singleton, so
    /// that singleton must be set. Any other type is logged and yields null.
    /// </summary>
    public static GameObject findPrefabForItemType(ItemType it)
    {
        GameObject prefab = null;
        if (it == ItemType.Cooker)
        {
            prefab = PlayerSystem.Singleton.pfb_cooker;
        }
        else if (it == ItemType.WaterPurifier)
        {
            prefab = PlayerSystem.Singleton.pfb_waterPurifier;
        }
        else if (it == ItemType.SeedPot)
        {
            prefab = PlayerSystem.Singleton.pfb_seedBox;
        }
        else if (it == ItemType.PalmBox)
        {
            prefab = PlayerSystem.Singleton.pfb_palmBox;
        }
        else if (it == ItemType.Table)
        {
            prefab = PlayerSystem.Singleton.pfb_table;
        }
        else if (it == ItemType.Bench)
        {
            prefab = PlayerSystem.Singleton.pfb_bench;
        }
        else if (it == ItemType.Chair)
        {
            prefab = PlayerSystem.Singleton.pfb_chair;
        }
        else if (it == ItemType.StandingTorch)
        {
            prefab = PlayerSystem.Singleton.pfb_standingTorch;
        }
        else if (it == ItemType.Chest)
        {
            prefab = PlayerSystem.Singleton.pfb_chest;
        }
        else if (it == ItemType.Bed)
        {
            prefab = PlayerSystem.Singleton.pfb_bed;
        }
        else

        {
            Debug.Log("ItemSystem::findPrefabForItemType: unsupported item type " + it);
            return null;
        }

        return prefab;
    }

    /// <summary>
    /// Maps a placed object back to its type by the first matching script component, checked in a
    /// fixed order. If an object has none of these components, the result is ItemType.None.
    /// </summary>
    public static ItemType findItemTypeForObject(GameObject go)
    {
        WaterPurifier wp = go.GetComponent<WaterPurifier>();
        if (wp != null)
            return ItemType.WaterPurifier;
        ChairScript chair = go.GetComponent<ChairScript>();
        if (chair != null)
            return ItemType.Chair;
        
        Cooker c = go.GetComponent<Cooker>();
        if (c != null)
            return ItemType.Cooker;
        SeedBox sb = go.GetComponent<SeedBox>();
        if (sb != null)
            return ItemType.SeedPot;
        PalmBox pb = go.GetComponent<PalmBox>();
        if (pb != null)
            return ItemType.PalmBox;
        TableScript table = go.GetComponent<TableScript>();
        if (table != null)
            return ItemType.Table;
        SimpleBenchScript bench = go.GetComponent<SimpleBenchScript>();
        if (bench != null)
            return ItemType.Bench;

        StandingTorchScript torch = go.GetComponent<StandingTorchScript>();
        if (torch != null)
            return ItemType.StandingTorch;

        Chest chest = go.GetComponent<Chest>();
        if (chest != null)
            return ItemType.Chest;
        BedScript bed = go.GetComponent<BedScript>();
        if (bed != null)
            return ItemType.Bed;

        return ItemType.None;
    }
}
