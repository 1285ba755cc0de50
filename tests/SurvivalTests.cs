/*
 * Covers the player's life bars: how they drain over time, how a death picks its reason and pauses
 * the game, and what changes in food, drink and health. It checks the two ways out of the death
 * window: giving up, which empties the inventory and returns a hook, and reviving through a
 * rewarded video, which keeps items. Deaths are forced by setting a bar to zero, or by five
 * `onSharkDamage` calls, and then letting a frame pass.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class SurvivalTests
{
	static PlayerLifeFunctionsSystem Life => PlayerLifeFunctionsSystem.Singleton;

	[Fact]
	public void BarsDrainAndHungerKillsOnceWarned ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Game.Seconds (10);
		// Over 10 s, food falls by 1 and drink by 10/15.
		Assert.Equal (99f, Life.food.cur, 0);
		Assert.Equal (100 - 10 / 15f, Life.drink.cur, 0);

		Life.food.set (0);
		Game.Frames (1);
		Assert.Equal ("You are very hungry. You should get some food!", Game.Notification);
		Game.UI.API_ShowNotification ("other");
		// The hunger warning is not shown again each second, so the later notification stays.
		// Health drains while food is at zero.
		Game.Seconds (1);
		Assert.Equal ("other", Game.Notification);
		Assert.True (Life.health.cur < 100);

		Life.health.set (0.01f);
		Game.Frames (1);
		Assert.True (Game.UI.RevokeDeathWindow.activeSelf);
		Assert.Equal ("YOU’VE DIED OUT OF HUNGER!", Game.UI.RevokeWindowDeathReason.text);
		// Death pauses the game with a time scale of 0 and hides the HUD.
		Assert.Equal (0, Time.timeScale);
		Assert.False (Game.UI.Hud.activeSelf);
	}

	[Fact]
	public void GivingUpLosesTheItemsAndGivesTheHookBack ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		InventorySystem.Singleton.addItem (ItemType.Plank, 5);
		// Five shark hits are enough to kill a fresh player.
		for (int i = 0; i < 5; i++)
			Life.onSharkDamage ();
		Game.Frames (1);
		Assert.Equal ("YOU’VE BEEN KILLED BY A SHARK!", Game.UI.RevokeWindowDeathReason.text);
		Assert.Contains (Social.Reported, r => r.id.EndsWith ("GetKilledByShark"));

		Game.UI.OnRevokeDeath_Response_No ();
		Assert.Equal (1, Time.timeScale);
		Assert.False (Game.UI.RevokeDeathWindow.activeSelf);
		Assert.Equal (0, Game.Count (ItemType.Plank));
		Assert.Equal (1, Game.Count (ItemType.Hook));
		Assert.Equal (ItemType.None, PlayerSystem.Singleton.getActiveItem ());
		// Giving up restarts the player with health 50 and drink at least 40.
		Assert.Equal (50, Life.health.cur);
		Assert.True (Life.drink.cur >= 40);
		Assert.StartsWith ("You’ve been killed by a shark! You've lost all your items!", Game.Notification);

		// the next death is no longer blamed on the shark
		Life.drink.set (0);
		Life.health.set (0);
		Game.Frames (1);
		Assert.Equal ("YOU’VE DIED OUT OF THIRST!", Game.UI.RevokeWindowDeathReason.text);
	}

	[Fact]
	public void ReviveNeedsTheWholeVideo ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		InventorySystem.Singleton.addItem (ItemType.Plank, 5);
		for (int i = 0; i < 5; i++)
			Life.onSharkDamage ();
		Life.food.set (10);
		Game.Frames (1);
		Assert.Equal ("YOU’VE BEEN KILLED BY A SHARK!", Game.UI.RevokeWindowDeathReason.text);

		// A skipped video keeps the window open, and a failed one only shows the notification.
		Advertisement.NextResult = ShowResult.Skipped;
		Game.UI.OnRevokeDeath_Response_Yes ();
		Assert.True (Game.UI.RevokeDeathWindow.activeSelf);
		Advertisement.NextResult = ShowResult.Failed;
		Game.UI.OnRevokeDeath_Response_Yes ();
		Assert.Equal ("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!", Game.Notification);

		Advertisement.NextResult = ShowResult.Finished;
		Game.UI.OnRevokeDeath_Response_Yes ();
		Assert.False (Game.UI.RevokeDeathWindow.activeSelf);
		Assert.Equal (1, Time.timeScale);
		Assert.Equal (5, Game.Count (ItemType.Plank));
		Assert.Equal (50, Life.health.cur);
		// Food was 10 at death and is 30 after the revive, and the planks are kept.
		Assert.Equal (30, Life.food.cur);
		Assert.Equal ("rewardedVideo", Advertisement.ShownPlacements [0]);

		// the new life no longer blames the shark
		Game.Frames (1);
		Life.health.set (0);
		Game.Frames (1);
		// Food and drink are not at zero here, so the death reason falls to diseases.
		Assert.Equal ("YOU’VE DIED DUE TO DISEASES!", Game.UI.RevokeWindowDeathReason.text);
	}

	[Fact]
	public void FoodAndDrinkHealByKindAndDifficulty ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Life.health.set (10);
		Life.food.set (10);
		Life.onItemEaten (ItemType.CookedCodFish);
		Assert.Equal (40, Life.health.cur);
		Assert.Equal (50, Life.food.cur);
		Life.drink.set (10);
		Life.onItemEaten (ItemType.DrinkableWaterMug);
		Assert.Equal (50, Life.drink.cur);
		Life.onItemEaten (ItemType.Plank);
		// After the fish (+30 health, +40 food) and the water (+40 drink), the plank leaves health
		// at 45.
		Assert.Equal (45, Life.health.cur);

		Game.UI.ChangeDifficulity (1);
		Life.onItemEaten (ItemType.Potato);
		// At difficulty 1 the potato adds 2.5 health, and a shark hit takes 40 (50 → 10).
		Assert.Equal (47.5f, Life.health.cur);
		Life.health.set (50);
		Life.onSharkDamage ();
		Assert.Equal (10, Life.health.cur);
		Life.addFood (1000);
		// `addFood` caps food at 100.
		Assert.Equal (100, Life.food.cur);
	}
}
