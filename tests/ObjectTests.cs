/*
 * Exercises the placeable objects, the floating items, the new-item queue, the weather and the 3D
 * buttons through the `Game` driver. Most tests start a fresh "Bay" map and create objects in one
 * of two ways: `Game.Use` with the item in hand, or `ItemSystem.createItemOfType` followed by one
 * frame. They then advance time in seconds or frames and assert on state fields, button labels,
 * inventory counts and notifications. The helpers read the first child's `Text` of a `MyButton3D`
 * as its label, and they collect floating items by the "Items" tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The purifier, the palm box, floating items, the new-item queue, the weather and 3D buttons
public class ObjectTests
{
	static PlayerSystem Player => PlayerSystem.Singleton;

	static void NewMap ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
	}

	static void Add (ItemType t, int n, bool shown = true) => InventorySystem.Singleton.addItem (t, n, shown);

	/// <summary>
	/// Creates the object without going through the inventory. It then lets one frame pass, so the
	/// test can read fields such as `but` right away.
	/// </summary>
	static T Place<T> (ItemType type, Vector3 pos) where T : Component
	{
		GameObject o = ItemSystem.createItemOfType (type);
		o.transform.position = pos;
		Game.Frames (1);
		return o.GetComponent<T> ();
	}

	static string Label (MyButton3D b) => b.transform.GetChild (0).GetComponent<Text> ().text;

	static bool Shown (Transform t, string child) => t.Find (child).gameObject.activeSelf;

	/// <summary>
	/// Objects tagged "Items" that carry no `Item` component are dropped here, so a bare tagged
	/// object is never counted.
	/// </summary>
	static Item[] Floating () => GameObject.FindGameObjectsWithTag ("Items").Select (g => g.GetComponent<Item> ()).Where (i => i != null).ToArray ();

	// the chain from an empty mug to a drink, through USE
	[Fact]
	public void PurifierTurnsSaltWaterIntoADrinkInThirtySeconds ()
	{
		NewMap ();
		Game.Seconds (1);
		Add (ItemType.WaterPurifier, 1);
		Add (ItemType.EmptyMug, 1);
		Game.Hold (ItemType.WaterPurifier);
		Game.Use ();
		// Placing with `USE` records the object in `createdObjects`, and on a fresh map the
		// purifier is the first entry.
		WaterPurifier wp = Player.createdObjects [0].GetComponent<WaterPurifier> ();
		Assert.False (Shown (wp.transform, "Fire"));
		// the mug is filled from the sea, then used on the purifier
		Game.Hold (ItemType.EmptyMug);
		Game.Use ();
		Assert.Equal (ItemType.SaltWaterMug, Player.getActiveItem ());
		Assert.Equal (0, Game.Count (ItemType.EmptyMug));
		Game.Use ();
		Assert.Equal (0, Game.Count (ItemType.SaltWaterMug));
		Assert.True (Shown (wp.transform, "Fire"));
		// At 29.9 s the purifier is still purifying, and four more frames make it `Ready`, so the
		// purification time lies just past the 29.9 s mark.
		Game.Seconds (29.9f);
		Assert.Equal (WaterPurifierState.Purifying, wp.state);
		Game.Frames (4);
		Assert.Equal (WaterPurifierState.Ready, wp.state);
		Assert.False (Shown (wp.transform, "Fire"));
		Assert.False (wp.but.bIsHintOnly);
		Assert.Equal ("Pickup drinkable water.", Label (wp.but));

		MyButton3D button = wp.but;
		button.MyOnClick ();
		Game.Frames (1);
		Assert.Equal (1, Game.Count (ItemType.DrinkableWaterMug));
		Assert.Equal (ItemType.DrinkableWaterMug, Player.getActiveItem ());
		Assert.Equal (WaterPurifierState.Empty, wp.state);
		// `==` is used instead of `Assert.Null` because a destroyed Unity object compares equal to
		// null through Unity's overloaded operator, while the reference itself is not null.
		Assert.True (button == null);
		PlayerLifeFunctionsSystem.Singleton.drink.set (10);
		Game.Use ();
		// Drink was set to 10 and ends at 50, so drinking the purified mug adds 40 to drink.
		Assert.Equal (50, PlayerLifeFunctionsSystem.Singleton.drink.cur, 0);
	}

	[Fact]
	public void PurifierHintsOnlyWhileEmptyIgnoresRestartsAndKeepsAFullHand ()
	{
		NewMap ();
		// The purifier is created directly in front of the player, at z 2, so its button is driven
		// only by what the hand holds.
		WaterPurifier wp = Place<WaterPurifier> (ItemType.WaterPurifier, new Vector3 (0, 0.5f, 2));
		Player.setActiveItem (ItemType.EmptyMug, true);
		Assert.True (wp.but.bIsHintOnly);
		Assert.Equal ("Hint: Fill mug with salt water and use on the purifier.", Label (wp.but));
		Player.setActiveItem (ItemType.SaltWaterMug, true);
		Assert.Equal ("Hint: Use salt water mug here to purify water.", Label (wp.but));
		// A hook is not part of the purifier's chain, so no hint button exists while it is held.
		Player.setActiveItem (ItemType.Hook, true);
		Assert.Null (wp.but);

		Player.setActiveItem (ItemType.SaltWaterMug, true);
		wp.startPurifier ();
		Assert.Null (wp.but);
		Game.Seconds (10);
		// A second start 10 s into purifying does not reset the timer: 30 − 10 leaves 20 s.
		wp.startPurifier ();
		Assert.Equal (20, wp.timeLeft, 1);
		Player.setActiveItem (ItemType.EmptyMug, true);
		Assert.Null (wp.but);
		// A click while purifying is ignored and yields no drinkable mug.
		wp.OnClicked3DText ();
		Assert.Equal (0, Game.Count (ItemType.DrinkableWaterMug));

		Game.Seconds (21);
		wp.startPurifier ();
		Assert.Equal (WaterPurifierState.Ready, wp.state);
		Player.setActiveItem (ItemType.SaltWaterMug, true);
		Assert.Equal ("Pickup drinkable water.", Label (wp.but));
		wp.but.MyOnClick ();
		Assert.Equal (1, Game.Count (ItemType.DrinkableWaterMug));
		// Unlike the first test, the hand already holds something here, so picking up the drink
		// leaves the active item unchanged.
		Assert.Equal (ItemType.SaltWaterMug, Player.getActiveItem ());
		Assert.Equal (WaterPurifierState.Empty, wp.state);
	}

	// the chain from seeds to a felled tree, through USE
	[Fact]
	public void PalmGrowsAndFiveAxeHitsHarvestAndFellIt ()
	{
		NewMap ();
		Game.Seconds (1);
		Add (ItemType.PalmBox, 1);
		Add (ItemType.Seeds, 2);
		Add (ItemType.Axe, 1);
		Game.Hold (ItemType.PalmBox);
		Game.Use ();
		PalmBox pb = Player.createdObjects [0].GetComponent<PalmBox> ();
		Transform palm = pb.transform.GetChild (0);
		Assert.False (palm.gameObject.activeSelf);
		Game.Hold (ItemType.Seeds);
		Game.Use ();
		// Planting uses exactly one of the two seeds.
		Assert.Equal (1, Game.Count (ItemType.Seeds));
		Assert.True (palm.gameObject.activeSelf);
		Game.Seconds (90);
		Assert.Equal (PalmBoxState.Growing, pb.state);
		Assert.InRange (palm.localScale.x, 0.59f, 1.01f); // 90 s of 180 to 300, full size 2
		Game.Seconds (211);
		Assert.Equal (PalmBoxState.Ready, pb.state);
		Assert.Equal (Vector3.one * 2, palm.localScale);

		Game.Hold (ItemType.Axe);
		// Each of the five hits yields either 1 to 5 planks or 1 to 2 leaves, never both. The
		// fifth hit's message adds that the tree is destroyed, and it returns the box to `Empty`.
		for (int hit = 1; hit <= 5; hit++) {
			int planks = Game.Count (ItemType.Plank), leaves = Game.Count (ItemType.Leaves);
			Game.Use ();
			int p = Game.Count (ItemType.Plank) - planks, l = Game.Count (ItemType.Leaves) - leaves;
			string end = hit < 5 ? " from the tree." : " from the tree, and you have destroyed the tree.";
			if (p > 0) {
				Assert.Equal (0, l);
				Assert.InRange (p, 1, 5);
				Assert.Equal ("You've harvested " + p + (p > 1 ? " planks" : " plank") + end, Game.Notification);
			} else {
				Assert.InRange (l, 1, 2);
				Assert.Equal ("You've harvested " + l + " leaves" + end, Game.Notification);
			}
			Assert.Equal (hit < 5 ? PalmBoxState.Ready : PalmBoxState.Empty, pb.state);
		}
		Assert.False (palm.gameObject.activeSelf);

		// then the axe damages the box: the fourth blow destroys it
		Game.Use ();
		Game.Use ();
		Game.Use ();
		Assert.Equal (50, pb.health);
		Game.Use ();
		Assert.True (pb == null);
		Assert.Empty (Player.createdObjects);
	}

	[Fact]
	public void PalmTakesHitsOnlyWhenReadyAndHintsFollowItsState ()
	{
		NewMap ();
		PalmBox pb = Place<PalmBox> (ItemType.PalmBox, new Vector3 (-1, 0.5f, 0));
		Game.UI.API_ShowNotification ("none");
		// An axe hit on an empty box yields nothing, which the later check on the "none"
		// notification confirms.
		pb.onAxeHit ();
		Player.setActiveItem (ItemType.Seeds, true);
		Assert.True (pb.but.bIsHintOnly);
		Assert.Equal ("Hint: Plant the seeds in the ground.", Label (pb.but));
		Player.setActiveItem (ItemType.Axe, true);
		Assert.Null (pb.but);

		Player.setActiveItem (ItemType.Seeds, true);
		pb.startGrowing ();
		Assert.Null (pb.but);
		Player.setActiveItem (ItemType.Axe, true);
		Player.setActiveItem (ItemType.Seeds, true);
		Assert.Null (pb.but);
		Game.Seconds (60);
		// While the palm grows, an axe hit does nothing and a second `startGrowing` does not
		// restart growth. After 60 s the scale is already above 0.3.
		pb.onAxeHit ();
		pb.startGrowing ();
		Assert.True (pb.transform.GetChild (0).localScale.x > 0.3f);

		Game.Seconds (241);
		Assert.Equal (PalmBoxState.Ready, pb.state);
		Assert.Null (pb.but);
		Player.setActiveItem (ItemType.Axe, true);
		// When the palm is ready, only the axe shows a hint. Seeds show no button.
		Assert.Equal ("Hint: Use axe to harvest the palm.", Label (pb.but));
		Player.setActiveItem (ItemType.Seeds, true);
		Assert.Null (pb.but);
		Assert.Equal (0, Game.Count (ItemType.Plank) + Game.Count (ItemType.Leaves));
		Assert.Equal ("none", Game.Notification);

		Player.setActiveItem (ItemType.Axe, true);
		MyButton3D hint = pb.but;
		// `applyDamage` returns true when the damage destroys the box, and the hint button goes
		// with it one frame later.
		Assert.True (pb.applyDamage (1000));
		Game.Frames (1);
		Assert.True (hint == null);
	}

	[Fact]
	public void FloatingItemsSpawnBehindTheRaftAndDrift ()
	{
		NewMap ();
		BuildSystem raft = BuildSystem.Singleton;
		Item[] start = Floating ();
		// A new map starts with 15 floating items spread from 60 behind to 41 ahead of the raft's
		// `minZ`.
		Assert.Equal (15, start.Length);
		foreach (Item i in start) {
			Assert.InRange (i.transform.position.x, raft.minX - 5, raft.maxX + 5);
			Assert.InRange (i.transform.position.z, raft.minZ - 60, raft.minZ + 41);
		}
		float z = start [0].transform.position.z;

		HashSet<Item> seen = new HashSet<Item> (start);
		// Over 900 frames, each item seen for the first time must have spawned about 10 behind the
		// raft, between `minZ` − 11 and `minZ` − 9. `HashSet.Add` returning true marks that first
		// sighting.
		for (int f = 0; f < 30 * 30; f++) {
			Game.Frames (1);
			foreach (Item i in Floating ().Where (seen.Add)) {
				Assert.InRange (i.transform.position.x, raft.minX - 6, raft.maxX + 6);
				Assert.InRange (i.transform.position.z, raft.minZ - 11, raft.minZ - 9);
			}
		}
		Assert.True (seen.Count > 15);
		// After 900 frames the first starting item has moved 15 along z, a drift of 1/60 per
		// frame.
		Assert.Equal (z + 15, start [0].transform.position.z, 2);
		// those that have drifted 50 past the raft are gone
		Game.Seconds (60);
		Assert.Contains (start, i => i == null);
		Assert.All (Floating (), i => Assert.True (i.transform.position.z <= raft.maxZ + 50));
	}

	[Fact]
	public void ResetRemovesOnlyTaggedItems ()
	{
		NewMap ();
		Item[] old = Floating ();
		// The tagged object without `Item` and the untagged `Item` both survive the reset, so the
		// reset removes only objects that have the tag and an `Item` component.
		GameObject buoy = new GameObject ("Buoy") { tag = "Items" };
		Item untagged = new GameObject ("Crate").AddComponent<Item> ();
		ItemSystem.Singleton.resetFloatingItems ();
		// Unity destroys objects at the end of the frame, so a frame must pass before the old
		// items compare equal to null.
		Game.Frames (1);
		Assert.All (old, i => Assert.True (i == null));
		Assert.True (buoy != null);
		Assert.True (untagged != null);
		Assert.Equal (15, Floating ().Length);
	}

	[Fact]
	public void GoldValuesAreFixedPricesOrRecipeSums ()
	{
		Game.Start ();
		ItemSystem items = ItemSystem.Singleton;
		Assert.Equal (4, items.getGoldValue (ItemType.Plank));
		Assert.Equal (3, items.getGoldValue (ItemType.Leaves));
		Assert.Equal (6, items.getGoldValue (ItemType.CookedTenchFish));
		Assert.Equal (15, items.getGoldValue (ItemType.Hook));
		// A purifier costs 4 planks and 4 leaves: 16 + 12 = 28.
		Assert.Equal (4 * 4 + 3 * 4, items.getGoldValue (ItemType.WaterPurifier));
		// torch = plank + 2 leaves + rope (3 leaves)
		Assert.Equal ((4 + 2 * 3 + 3 * 3) + 2 * 4, items.getGoldValue (ItemType.StandingTorch));
		foreach (ItemType t in Enum.GetValues (typeof (ItemType)))
			Assert.True (items.getGoldValue (t) > 0);
	}

	[Fact]
	public void PlaceableObjectsAreCreatedAndRecognised ()
	{
		NewMap ();
		List<ItemType> placed = new List<ItemType> ();
		foreach (ItemType t in Enum.GetValues (typeof (ItemType))) {
			GameObject o = ItemSystem.createItemOfType (t);
			// `createItemOfType` returns null for types that cannot be placed, and those types are
			// skipped.
			if (o == null)
				continue;
			placed.Add (t);
			Assert.True (o.activeInHierarchy);
			Assert.Same (o, Player.createdObjects.Last ());
			Assert.Equal (t, ItemSystem.findItemTypeForObject (o));
		}
		Game.Frames (2);
		ItemType[] expected = { ItemType.PalmBox, ItemType.SeedPot, ItemType.Cooker, ItemType.WaterPurifier, ItemType.StandingTorch,
			ItemType.Chest, ItemType.Table, ItemType.Chair, ItemType.Bench, ItemType.Bed };
		// The expected array is in enum order, because `placed` follows `Enum.GetValues`.
		Assert.Equal (expected, placed);
		Assert.Equal (ItemType.None, ItemSystem.findItemTypeForObject (new GameObject ("Rock")));
	}

	[Fact]
	public void NewItemsShowInSlotsThatFadeAndTheOldestIsReused ()
	{
		NewMap ();
		Transform queue = UINewItemQueue.Singleton.transform;
		Assert.Equal (0, queue.childCount);
		Add (ItemType.Plank, 3);
		NewQueueItem slot = queue.GetChild (0).GetComponent<NewQueueItem> ();
		Assert.True (slot.gameObject.activeInHierarchy);
		Assert.Equal ("Plank", slot.Name.text);
		Assert.Equal ("+3", slot.Num.text);
		Game.Frames (50);
		// The slot's alpha falls 0.01 per frame: after 50 frames it is 0.5, and after 101 frames
		// the slot is inactive and removed from the queue.
		Assert.Equal (0.5f, slot.cnvsGroup.alpha, 2);
		Game.Frames (51);
		Assert.False (slot.gameObject.activeSelf);
		Assert.Equal (0, queue.childCount);

		// Five items are added 10 frames apart, but only four slots remain. Rope's slot, the
		// oldest, is reused for Leaves at the end.
		foreach (ItemType t in new[] { ItemType.Rope, ItemType.Scrap, ItemType.EmptyMug, ItemType.Nails, ItemType.Leaves }) {
			Add (t, 1);
			Game.Frames (10);
		}
		NewQueueItem[] slots = queue.Cast<Transform> ().Select (c => c.GetComponent<NewQueueItem> ()).ToArray ();
		Assert.Equal (new[] { "Scrap", "Mug", "Nails", "Leaves" }, slots.Select (s => s.Name.text));
		// Scrap has aged 40 frames (alpha 0.6) and Leaves 10 frames (0.9), which matches the 0.01
		// per frame fade.
		Assert.Equal (0.6f, slots [0].cnvsGroup.alpha, 2);
		Assert.Equal (0.9f, slots [3].cnvsGroup.alpha, 2);
	}

	[Fact]
	public void QueueSpacesTypeNamesWithoutInfoAndSkipsQuietAdds ()
	{
		NewMap ();
		Transform queue = UINewItemQueue.Singleton.transform;
		Add (ItemType.FloatingWoodenBox, 2);
		// An add with `shown` false produces no slot, so only the wooden box appears.
		Add (ItemType.Plank, 1, false);
		Assert.Equal (1, queue.childCount);
		Assert.Equal ("Floating Wooden Box", queue.GetChild (0).GetComponent<NewQueueItem> ().Name.text);
	}

	/// <summary>
	/// Advances to an absolute game time, so each target must lie after the current `Time.time`.
	/// </summary>
	static void Until (float time) => Game.Seconds (time - Time.time);

	[Fact]
	public void FogMovesToTheChosenDensity ()
	{
		NewMap ();
		WeatherSystem weather = WeatherSystem.Singleton;
		weather.SetVeryFoggy ();
		Until (60);
		float mid = RenderSettings.fogDensity;
		Until (119.5f);
		float dense = RenderSettings.fogDensity;
		Assert.InRange (dense, 0.49f, 0.8f);
		// Halfway through the 120 s, the density is about half its final value, so fog ramps
		// linearly from zero.
		Assert.InRange (mid, dense * 0.45f, dense * 0.55f);
		Assert.True (RenderSettings.fog);

		// the weather picked every 120 s, whatever the roll (clear, 0.01 to 0.1 or 0.3 to 0.5),
		// starts from the fog there is and reaches its density by the next pick
		Until (121);
		Assert.InRange (RenderSettings.fogDensity, 0.001f, dense);
		Until (239.5f);
		float d = RenderSettings.fogDensity;
		Assert.True (d == 0 || d > 0.005f && d < 0.11f || d > 0.295f && d < 0.505f, "density " + d);
		Assert.Equal (d > 0, RenderSettings.fog);

		Until (241);
		float from = RenderSettings.fogDensity;
		weather.SetMediumFoggy ();
		Until (301);
		// Medium fog starts from the current density `from`. At 60 s it is about halfway to a
		// target between 0.01 and 0.1, with a 0.01 margin.
		Assert.InRange (RenderSettings.fogDensity, (from + 0.01f) / 2 - 0.01f, (from + 0.1f) / 2 + 0.01f);
		weather.SetClearSky ();
		Until (311);
		// Ten seconds after `SetClearSky`, the density is 0 and fog is switched off.
		Assert.Equal (0, RenderSettings.fogDensity);
		Assert.False (RenderSettings.fog);
	}

	[Fact]
	public void ButtonsFollowTheirOwnerScaleWithDistanceAndHide ()
	{
		NewMap ();
		Game.Seconds (1); // the player, and the camera with him, lands on the raft
		BedScript bed = Place<BedScript> (ItemType.Bed, new Vector3 (0, 0, 2));
		Game.Frames (1);
		MyButton3D but = bed.but;
		Camera cam = Camera.main;
		Assert.Equal (new Vector3 (0, 1.1f, 0), cam.transform.position);
		Vector3 p = new Vector3 (0, 0.4f, 2);
		// The button sits at the screen point 0.4 above the bed's position.
		Assert.Equal (cam.WorldToScreenPoint (p), but.transform.position);
		float near = but.transform.localScale.x;
		// The camera is about 2.12 from the point, so the scale is 1.2 × (1 − 2.12 / 3.5) × 0.8 ≈
		// 0.38.
		Assert.Equal (720 / 600f * (1 - Vector3.Distance (p, cam.transform.position) / 3.5f) * 0.8f, near, 4);
		Assert.True (but.GetComponent<Button> ().enabled);

		bed.transform.position = new Vector3 (1, 0, 3);
		Game.Frames (1);
		Assert.InRange (but.transform.localScale.x, 0.01f, near - 0.1f);
		Assert.True (but.transform.position.x > 640);
		// At z 3.6 the distance is about 3.67, which is past 3.5. The scale drops to zero and the
		// button is disabled.
		bed.transform.position = new Vector3 (0, 0, 3.6f);
		Game.Frames (1);
		Assert.Equal (Vector3.zero, but.transform.localScale);
		Assert.False (but.GetComponent<Button> ().enabled);
		bed.transform.position = new Vector3 (0, 0, 2);
		Game.Frames (1);
		Assert.True (but.GetComponent<Button> ().enabled);
		// At z −1 the bed is behind the camera but only about 1.22 away, so the button hides
		// because it is behind the camera, not because of distance.
		bed.transform.position = new Vector3 (0, 0, -1);
		Game.Frames (1);
		Assert.Equal (Vector3.zero, but.transform.localScale);
		Assert.False (but.GetComponent<Button> ().enabled);

		Game.UI.HideSleepingWindow ();
		// Clicking the bed's button opens the sleeping window.
		but.MyOnClick ();
		Assert.True (Game.UI.SleepingWindow.activeSelf);
	}
}
