using System.Collections.Generic;
using UnityEngine;

//the player's held item and the objects placed on the raft
public class PlayerSystem : ISystem
{
	public static PlayerSystem Singleton;

	public GameObject pfb_cooker;
	public GameObject pfb_waterPurifier;
	public GameObject pfb_seedBox;
	public GameObject pfb_palmBox;
	public GameObject pfb_table;
	public GameObject pfb_bench;
	public GameObject pfb_chair;
	public GameObject pfb_standingTorch;
	public GameObject pfb_chest;
	public GameObject pfb_bed;

	public List<GameObject> createdObjects = new List<GameObject>();

	ItemType activeItem = ItemType.None;

	//how far the player reaches placed objects
	const float reach = 2.5f;

	//quarter turns of the next placed object, stepped by the rotate button
	int placeRot = 0;

	public override void Init()
	{
		Singleton = this;
		IsLoaded = true;
	}

	//byPlayer tells a player's choice from a change made by the game; both are applied the same way
	public void setActiveItem(ItemType t, bool byPlayer)
	{
		activeItem = t;

		if (UIGamePlayMain.Singleton != null)
		{
			string name = "";
			if (t != ItemType.None)
			{
				ItemInfo info = ItemSystem.API_GetItemInfo(t);
				name = info != null ? info.Name : t.ToString();
			}
			UIGamePlayMain.Singleton.API_SetCurrentItemText(name);
		}

		//placed objects show hints for the item in hand
		foreach (GameObject go in createdObjects)
		{
			if (go == null)
				continue;
			WaterPurifier wp = go.GetComponent<WaterPurifier>();
			if (wp != null)
				wp.onPlayerItemInHand(t);
			PalmBox pb = go.GetComponent<PalmBox>();
			if (pb != null)
				pb.onPlayerItemInHand(t);
		}
	}

	public ItemType getActiveItem()
	{
		return activeItem;
	}

	public bool hasActiveItem()
	{
		return activeItem != ItemType.None;
	}

	public void enablePlayerMovement()
	{
		PlayerMovement.Singleton.enablePlayerMovement();
	}

	//puts away whatever the held item shows
	public void hideAllStuff()
	{
		if (UIInventory.Singleton != null)
			UIInventory.Singleton.HideAllWindows();
	}

	//true while a placeable item is in hand; same types as ItemSystem.findPrefabForItemType, without its log
	public bool isPlacingItemOnMap()
	{
		switch (activeItem)
		{
			case ItemType.Cooker: return pfb_cooker != null;
			case ItemType.WaterPurifier: return pfb_waterPurifier != null;
			case ItemType.SeedPot: return pfb_seedBox != null;
			case ItemType.PalmBox: return pfb_palmBox != null;
			case ItemType.Table: return pfb_table != null;
			case ItemType.Bench: return pfb_bench != null;
			case ItemType.Chair: return pfb_chair != null;
			case ItemType.StandingTorch: return pfb_standingTorch != null;
			case ItemType.Chest: return pfb_chest != null;
			case ItemType.Bed: return pfb_bed != null;
		}
		return false;
	}

	//a point on the player's level, dist ahead of him
	public static Vector3 inFront(float dist)
	{
		Transform p = PlayerMovement.Singleton.transform;
		return p.position + p.forward * dist;
	}

	public override void OnRotateEnd(float time)
	{
		if (isPlacingItemOnMap())
			placeRot = (placeRot + 1) % 4;
	}

	//while USE is held with the hook, the charge circle shows how far the throw has charged
	public override void OnUseHeld(float time)
	{
		if (activeItem == ItemType.Hook)
			UIGamePlayMain.Singleton.API_SetFracCircleFrac(hookDistance(time) / hookRange);
	}

	//the longest hook throw
	const float hookRange = 10f;

	//how far the hook lands after USE was held this long: 8 a second, up to hookRange
	static float hookDistance(float time)
	{
		return Mathf.Min(time * 8f, hookRange);
	}

	//USE acts with the held item when it is released; the hammer is BuildSystem's
	public override void OnUseEnd(float time)
	{
		UIGamePlayMain.Singleton.API_SetFracCircleFrac(0);
		ItemType t = activeItem;
		if (t == ItemType.None || !ItemSystem.isItemUseable(t))
			return;

		if ((t == ItemType.Spear || t == ItemType.Axe || t == ItemType.Crowbar) && SharkAI.scareAway(PlayerMovement.Singleton.transform.position))
			return;

		if (t == ItemType.Hook)
		{
			throwHook(time);
		}
		else if (t == ItemType.Potato || t == ItemType.CookedPotato || t == ItemType.CodFish || t == ItemType.CookedCodFish
			|| t == ItemType.TenchFish || t == ItemType.CookedTenchFish || t == ItemType.DrinkableWaterMug)
		{
			PlayerLifeFunctionsSystem.Singleton.onItemEaten(t);
			InventorySystem.Singleton.addItem(t, -1);
		}
		else if (isPlacingItemOnMap())
		{
			placeItem();
		}
		else if (t == ItemType.EmptyMug)
		{
			if (PlayerMovement.Singleton.GetDistToWater() < reach)
			{
				InventorySystem.Singleton.addItem(ItemType.SaltWaterMug, 1);
				InventorySystem.Singleton.addItem(t, -1);
				setActiveItem(ItemType.SaltWaterMug, false);
			}
		}
		else if (t == ItemType.SaltWaterMug)
		{
			WaterPurifier wp = placedInReach<WaterPurifier>();
			if (wp != null && wp.state == WaterPurifierState.Empty)
			{
				wp.startPurifier();
				InventorySystem.Singleton.addItem(t, -1);
			}
		}
		else if (t == ItemType.Seeds)
		{
			PalmBox pb = placedInReach<PalmBox>();
			if (pb != null && pb.state == PalmBoxState.Empty)
			{
				pb.startGrowing();
				InventorySystem.Singleton.addItem(t, -1);
			}
		}
		else if (t == ItemType.Axe)
		{
			useAxe();
		}
	}

	//the longer USE was held, the farther the hook lands; it catches the floating item nearest to
	//that spot
	void throwHook(float time)
	{
		Vector3 spot = inFront(hookDistance(time));
		Item best = null;
		float bestDist = 1.5f;
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Items"))
		{
			Vector3 d = go.transform.position - spot;
			d.y = 0;
			Item i = go.GetComponent<Item>();
			if (i != null && d.magnitude < bestDist)
			{
				bestDist = d.magnitude;
				best = i;
			}
		}
		if (best == null)
			return;
		InventorySystem.Singleton.addItem(best.type, 1);
		ItemSystem.Singleton.removeItemFromList(best.gameObject);
		Destroy(best.gameObject);
	}

	//the held object goes on the raft in front of the player
	void placeItem()
	{
		RaycastHit hit;
		if (!Physics.Raycast(new Ray(inFront(BuildSystem.CellSize), Vector3.down), out hit, 3f, 1 << 10))
			return;
		ItemType t = activeItem;
		GameObject o = ItemSystem.createItemOfType(t);
		o.transform.position = hit.point;
		o.transform.rotation = Quaternion.Euler(0, placeRot * 90, 0);
		InventorySystem.Singleton.addItem(t, -1);
		NetworkManager.Singleton.onLocalPlayerPlacedItem(t, o.transform.position, o.transform.rotation);
	}

	//a ready palm is harvested, a palm box damaged, another placed object removed; with none in
	//reach, the raft piece in front
	void useAxe()
	{
		Transform target = placedInReach<Transform>();
		if (target == null)
		{
			Buildable b = BuildSystem.Singleton.findInFront();
			if (b != null)
			{
				NetworkManager.Singleton.onLocalPlayerDestroyedBuildable(b);
				BuildSystem.Singleton.deleteOnGrid(b.type, b.gridX, b.gridY, b.gridZ, b.rotIndex);
			}
			return;
		}
		PalmBox pb = target.GetComponent<PalmBox>();
		if (pb != null && pb.state == PalmBoxState.Ready)
		{
			pb.onAxeHit();
		}
		else if (pb != null)
		{
			pb.applyDamage(50);
		}
		else
		{
			onObjectDestroyed(target.gameObject);
			Destroy(target.gameObject);
		}
	}

	//the nearest placed object with a T within reach of the player
	T placedInReach<T>() where T : Component
	{
		GameObject go = nearestPlaced(PlayerMovement.Singleton.transform.position, reach, o => o.GetComponent<T>() != null);
		return go != null ? go.GetComponent<T>() : null;
	}

	//the nearest placed object closer than maxDist to pos that match accepts
	GameObject nearestPlaced(Vector3 pos, float maxDist, System.Predicate<GameObject> match)
	{
		GameObject best = null;
		foreach (GameObject go in createdObjects)
		{
			if (go == null || !match(go))
				continue;
			float d = Vector3.Distance(go.transform.position, pos);
			if (d < maxDist)
			{
				maxDist = d;
				best = go;
			}
		}
		return best;
	}

	//the local player destroyed a placed object
	public void onObjectDestroyed(GameObject go)
	{
		createdObjects.Remove(go);
		if (NetworkManager.Singleton != null)
			NetworkManager.Singleton.onLocalPlayerDestroyedObject(ItemSystem.findItemTypeForObject(go), go.transform.position);
	}

	//a peer destroyed a placed object: remove the nearest one of that type at that spot
	public void destroyObjectOfTypeAt(ItemType t, float x, float y, float z)
	{
		Vector3 pos = new Vector3(x, y, z);
		GameObject best = nearestPlaced(pos, 0.5f, go => ItemSystem.findItemTypeForObject(go) == t);
		if (best == null)
		{
			Debug.Log("destroyObjectOfTypeAt: no " + t + " at " + pos);
			return;
		}
		createdObjects.Remove(best);
		Destroy(best);
	}
}
