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
		GameObject best = null;
		float bestDist = 0.5f;
		foreach (GameObject go in createdObjects)
		{
			if (go == null || ItemSystem.findItemTypeForObject(go) != t)
				continue;
			float d = Vector3.Distance(go.transform.position, pos);
			if (d < bestDist)
			{
				bestDist = d;
				best = go;
			}
		}
		if (best == null)
		{
			Debug.Log("destroyObjectOfTypeAt: no " + t + " at " + pos);
			return;
		}
		createdObjects.Remove(best);
		Destroy(best);
	}
}
