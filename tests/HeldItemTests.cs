using System.Linq;
using UnityEngine;
using Xunit;

// The quick slots, the number keys and USE with the item in hand, on the start raft at the origin,
// facing the cell (0, 0, 1)
public class HeldItemTests
{
	static void NewMap ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Game.Seconds (1);
	}

	static void Add (ItemType t, int n) => InventorySystem.Singleton.addItem (t, n);

	static ItemType[] Slots => UIInventory.Singleton.QuickInventoryItems.Select (q => q.HoldingItemType).ToArray ();

	[Fact]
	public void TheHookCatchesTheFloatingItemWhereItLands ()
	{
		NewMap ();
		Item item = GameObject.FindGameObjectsWithTag ("Items") [0].GetComponent<Item> ();
		item.transform.position = new Vector3 (0, 0, 6);
		int had = Game.Count (item.type);
		// a tap drops it at his feet; held 0.75 s it flies 6, as the charge circle shows, which empties on release
		Game.Use ();
		Assert.True (item != null);
		Game.UI.Clicked_UseItemDown ();
		Game.Seconds (0.75f);
		Assert.Equal (0.61f, Game.UI.FracCircle.fillAmount, 2);
		Game.UI.Clicked_UseItemUp ();
		Game.Frames (1);
		Assert.Equal (0, Game.UI.FracCircle.fillAmount);
		Assert.True (item == null);
		Assert.Equal (had + 1, Game.Count (item.type));
		Assert.Equal ("+1", UINewItemQueue.Singleton.transform.GetChild (0).GetComponent<NewQueueItem> ().Num.text);
		// full at the cap of 10
		Game.UI.Clicked_UseItemDown ();
		Game.Seconds (2);
		Assert.Equal (1, Game.UI.FracCircle.fillAmount);
	}

	[Fact]
	public void SlotsAndNumberKeysPutItemsInHandAndFoodIsEaten ()
	{
		NewMap ();
		Add (ItemType.Plank, 3);
		Add (ItemType.CookedCodFish, 2);
		Add (ItemType.DrinkableWaterMug, 1);
		Assert.Equal (new[] { ItemType.Hook, ItemType.DrinkableWaterMug, ItemType.CookedCodFish, ItemType.None }, Slots [..4]);
		Game.Hold (ItemType.CookedCodFish);
		Assert.Equal (ItemType.CookedCodFish, Game.Hand);

		PlayerLifeFunctionsSystem life = PlayerLifeFunctionsSystem.Singleton;
		life.health.set (10);
		life.food.set (10);
		int shown = UINewItemQueue.Singleton.transform.childCount;
		Game.Use ();
		Assert.Equal (40, life.health.cur, 0);
		Assert.Equal (50, life.food.cur, 0);
		Game.Use ();
		Assert.Equal (0, Game.Count (ItemType.CookedCodFish));
		Assert.Equal (ItemType.None, Game.Hand);
		Assert.Equal (ItemType.None, Slots [2]);
		Assert.Equal (shown, UINewItemQueue.Singleton.transform.childCount);

		Input.SetKeyDown (KeyCode.Alpha2, true);
		Game.Frames (1);
		Input.SetKeyDown (KeyCode.Alpha2, false);
		Assert.Equal (ItemType.DrinkableWaterMug, Game.Hand);

		// after a death the hook, given back, can be taken again
		life.health.set (0);
		Game.Frames (1);
		Game.UI.OnRevokeDeath_Response_No ();
		Assert.Equal (ItemType.None, Game.Hand);
		Assert.Equal (new[] { ItemType.Hook, ItemType.None }, Slots [..2]);
		Input.SetKeyDown (KeyCode.Alpha1, true);
		Game.Frames (1);
		Assert.Equal (ItemType.Hook, Game.Hand);
	}

	[Fact]
	public void PlacedObjectsAndTheHammerGoInFrontAndTheAxeRemovesThem ()
	{
		NewMap ();
		Add (ItemType.Table, 1);
		Add (ItemType.Hammer, 1);
		Add (ItemType.Axe, 1);
		Game.Hold (ItemType.Table);
		Game.UI.Clicked_RotateItemDown ();
		Game.UI.Clicked_RotateItemUp ();
		Game.Use ();
		GameObject table = PlayerSystem.Singleton.createdObjects.Single ();
		Assert.Equal (ItemType.Table, ItemSystem.findItemTypeForObject (table));
		Assert.True (Vector3.Distance (new Vector3 (0, 0.1f, 1.5f), table.transform.position) < 0.01f);
		Assert.Equal (90, Game.Yaw (table.transform), 1);
		Assert.Equal (0, Game.Count (ItemType.Table));
		Assert.Equal (ItemType.None, Game.Hand);

		// a wall, turned once, on the floor's cell; the same piece is not built twice
		Game.Hold (ItemType.Hammer);
		Game.UI.Clicked_SetBuildingElement ();
		Game.UI.Clicked_RotateItemDown ();
		Game.UI.Clicked_RotateItemUp ();
		Game.Use ();
		Game.Use ();
		Assert.Single (BuildSystem.Singleton.build, b => b.type == BuildableType.Wall && b.gridX == 0 && b.gridY == 0 && b.gridZ == 1 && b.rotIndex == 1);
		Assert.Equal (10, BuildSystem.Singleton.build.Count);

		// the axe takes the table in reach, then the last piece on the cell in front
		Game.Hold (ItemType.Axe);
		Game.Use ();
		Assert.Empty (PlayerSystem.Singleton.createdObjects);
		Assert.True (table == null);
		Game.Use ();
		Assert.DoesNotContain (BuildSystem.Singleton.build, b => b.type == BuildableType.Wall);
		Assert.Equal (9, BuildSystem.Singleton.build.Count);
	}
}
