/*
 * Checks how gold moves. Main.GiveGold and TryTakeGold change the stored balance, report scores
 * and achievements to Social.Reported and play the collect sound, while the on-screen label
 * catches up over later frames. Other tests buy every gold-shop entry, send each store item
 * through UnityPurchasing, which declines unless AnswerPaidForTests is set, and time
 * interstitials, the free-gold video and daily rewards. They do this by running whole seconds of
 * frames with Advertisement.NextResult chosen beforehand.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class GoldTests
{
	[Fact]
	public void GoldIsStoredReportedAndShown ()
	{
		Game.Start ();
		Main.GiveGold (120);
		Assert.Equal (120, DataSystem.API_GetGold ());
		// A score of 120 and the 100-gold achievement are reported, but not the 1000-gold one.
		Assert.Contains (Social.Reported, r => r.id.EndsWith ("Richests") && r.value == 120);
		Assert.Contains (Social.Reported, r => r.id.EndsWith ("Get100Gold"));
		Assert.DoesNotContain (Social.Reported, r => r.id.EndsWith ("Get1000Gold"));
		Assert.True (SoundSystem.Singleton.AudioSource_Collect.isPlaying);
		Game.Frames (1);
		// The label counts up instead of jumping: one frame in it reads 24 of 120, and five
		// seconds later it shows the full amount.
		Assert.Equal ("24 Gold", Game.UI.GoldAmountLabel.text);
		Game.Seconds (5);
		Assert.Equal ("120 Gold", Game.UI.GoldAmountLabel.text);

		// Asking for 121 against a balance of 120 fails with a notification and takes nothing;
		// then 20 succeeds and leaves 100.
		Assert.False (Main.TryTakeGold (121));
		Assert.Equal ("Not enough gold!", Game.Notification);
		Assert.True (Main.TryTakeGold (20));
		Assert.Equal (100, DataSystem.API_GetGold ());
		Game.Seconds (5);
		Assert.Equal ("100 Gold", Game.UI.GoldAmountLabel.text);

		Social.Reported.Clear ();
		// A gift of zero reports nothing at all.
		Main.GiveGold (0);
		Assert.Empty (Social.Reported);
	}

	[Fact]
	public void GoldShopAppliesEachPurchase ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		Game.UI.OpenGoldPurchables ();
		Game.Frames (1);
		Assert.True (Game.UI.IsAnyImportantWindowOpen ());
		Transform shop = Game.UI.Window_GoldPurchables.transform;
		Assert.Equal (10, shop.childCount);
		Assert.Equal ("10 Gold", shop.GetChild (0).GetComponent<UIExtrasItem> ().TxtWithAmount.text);
		PlayerLifeFunctionsSystem life = PlayerLifeFunctionsSystem.Singleton;
		life.food.set (5);
		life.health.set (5);
		life.drink.set (5);
		TimeOfDayManager day = CoreGameplay.Singleton.timeofdaymanager;

		// Each entry gets exactly its Amount in gold and leaves 0 behind, so every purchase costs
		// its full Amount.
		for (int i = 0; i < shop.childCount; i++) {
			UIExtrasItem item = shop.GetChild (i).GetComponent<UIExtrasItem> ();
			Main.GiveGold (item.Amount);
			Game.UI.RequestPurchaseForGold (item);
			Assert.Equal (0, DataSystem.API_GetGold ());
			Assert.Equal ("Purchase completed!", Game.Notification);
			if (item.PurchType == PurchaseForGold.SetDay)
				Assert.Equal (6, day.timeline);
			if (item.PurchType == PurchaseForGold.SetNight)
				Assert.Equal (18, day.timeline);
		}
		Assert.Equal (100, life.food.cur);
		Assert.Equal (100, life.health.cur);
		Assert.Equal (100, life.drink.cur);
		Assert.True (CoreGameplay.Singleton.IsSharkAttackPlayerDisabled);
		Assert.True (CoreGameplay.Singleton.IsSharkAttackRaftDisabled);
		Assert.Contains (Social.Reported, r => r.id.EndsWith ("BuyAnyExtras"));
		// a second purchase 50 s in gives its full 60 s
		Game.Seconds (50);
		// The shop child is picked by the enum value as its index.
		UIExtrasItem guard = shop.GetChild ((int)PurchaseForGold.DisableSharkAttackPlayer).GetComponent<UIExtrasItem> ();
		Main.GiveGold (guard.Amount);
		Game.UI.RequestPurchaseForGold (guard);
		// At 61 s the raft protection, bought at 0 s, has ended. The player's, bought again at 50
		// s, has not; 50 s later, at 111 s, it ends too.
		Game.Seconds (11);
		Assert.True (RenderSettings.fogDensity > 0.2f);
		Assert.True (CoreGameplay.Singleton.IsSharkAttackPlayerDisabled);
		Assert.False (CoreGameplay.Singleton.IsSharkAttackRaftDisabled);
		Game.Seconds (50);
		Assert.False (CoreGameplay.Singleton.IsSharkAttackPlayerDisabled);

		life.food.set (5);
		// With no gold left the first entry is refused and food stays at 5.
		Game.UI.RequestPurchaseForGold (shop.GetChild (0).GetComponent<UIExtrasItem> ());
		Assert.Equal ("Not enough gold!", Game.Notification);
		Assert.Equal (5, life.food.cur);
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndTellsThePlayer ()
	{
		Game.Start ();
		Transform store = Game.UI.transform.Find ("Store");
		// The notification is cleared before each purchase so every check sees a fresh message;
		// all 11 items are declined because purchases are answered unpaid by default.
		Assert.Equal (11, store.childCount);
		for (int i = 0; i < store.childCount; i++) {
			Game.UI.API_ShowNotification ("");
			MainSystem.Singleton.BuyIap (store.GetChild (i).GetComponent<PurchableItem> ());
			Assert.Equal ("Purchase failed: PaymentDeclined.", Game.Notification);
		}
		Game.UI.Clicked_BuyRemoveAds ();
		Assert.Equal ("Purchase failed: PaymentDeclined.", Game.Notification);
		Assert.False (UIGamePlayMain.AreAdsRemoved ());
		Assert.Equal (0, DataSystem.API_GetGold ());
		// The restore callback reports success, yet no gold arrives.
		Game.UI.Clicked_RestoreIaps ();
		Assert.Equal (0, DataSystem.API_GetGold ());
	}

	[Fact]
	public void APaidPurchaseDelivers ()
	{
		Game.Start ();
		UnityPurchasing.AnswerPaidForTests = true;
		PurchableItem pack = Game.UI.transform.Find ("Store").GetChild (2).GetComponent<PurchableItem> ();
		Assert.Equal (PurchableItemType.GoldPack3, pack.PurchType);
		MainSystem.Singleton.BuyIap (pack);
		// The third store child is GoldPack3; with a starting balance of 0, the whole balance
		// comes from GoldPackSizes[2].
		Assert.Equal (IAPManager.GoldPackSizes [2], DataSystem.API_GetGold ());
		Assert.Equal ("Purchase completed!", Game.Notification);

		Game.UI.Clicked_BuyRemoveAds ();
		Assert.True (UIGamePlayMain.AreAdsRemoved ());
		Assert.False (Game.UI.HideWhenNoAds [0].activeSelf);

		// a premium map plays only once bought
		Game.CreateMap ("Premium_Big_Villa");
		Game.CreateMap ("Bay");
		// Bay was created last, so it stays current while the unbought premium map is refused;
		// buying PremiumMap1 then lets it load.
		Game.Click (ButtonType.LoadMap, "Premium_Big_Villa");
		Game.UI.PlaySelectedMap ();
		Assert.Equal ("Buy this premium map to play it!", Game.Notification);
		Assert.Equal ("Bay", MapSystem.curMapID);
		MainSystem.Singleton.BuyIap (Game.UI.transform.Find ("Store/PremiumMap1").GetComponent<PurchableItem> ());
		Game.UI.PlaySelectedMap ();
		Assert.Equal ("Premium_Big_Villa", MapSystem.curMapID);
	}
}

public class AdTests
{
	[Fact]
	public void InterstitialEveryFiveMinutesUnlessRemoved ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		// No ad shows through 299 s. By 301 s one interstitial with placement video has shown, and
		// after RemoveAds another 300 s add none.
		Game.Seconds (299);
		Assert.Empty (Advertisement.ShownPlacements);
		Game.Seconds (2);
		Assert.Equal (new[] { "video" }, Advertisement.ShownPlacements);

		Game.UI.RemoveAds ();
		Game.Seconds (300);
		Assert.Single (Advertisement.ShownPlacements);
	}

	[Fact]
	public void FreeGoldVideoWaitsBetweenRewards ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		// the revive window pauses the game; the wait runs on
		PlayerLifeFunctionsSystem.Singleton.health.set (0);
		// After 101 s the first reward gives 2 gold. Fifty seconds later about 50 s of waiting
		// remain, and once the wait is over a skipped video gives nothing.
		Game.Seconds (101);
		Game.UI.TryRewardedAdForFreeGold ();
		Assert.Equal (2, DataSystem.API_GetGold ());
		Game.Seconds (50);
		Game.UI.TryRewardedAdForFreeGold ();
		Assert.Matches ("^The next reward video for FREE GOLD can be displayed in (49|50) sec.$", Game.Notification);
		Assert.Equal (2, DataSystem.API_GetGold ());
		Game.Seconds (51);
		Advertisement.NextResult = ShowResult.Skipped;
		Game.UI.TryRewardedAdForFreeGold ();
		Assert.Equal (2, DataSystem.API_GetGold ());
	}

	[Fact]
	public void DailyRewardIsClaimedOncePerDayAndAdvances ()
	{
		Game.Start ();
		// A failed video gives only a message and leaves the day counter at 0. A finished one
		// gives 2 gold, records day 1 and disables the button.
		Advertisement.NextResult = ShowResult.Failed;
		Game.UI.ClaimReward ();
		Assert.Equal ("Video not available right now, try again soon!", Game.Notification);
		Assert.Equal (0, Main.GetLastRewardDayNum ());

		Advertisement.NextResult = ShowResult.Finished;
		Game.UI.ClaimReward ();
		Assert.Equal (2, DataSystem.API_GetGold ());
		Assert.Equal (1, Main.GetLastRewardDayNum ());
		Assert.False (Game.UI.ClaimRwrd.interactable);
		Assert.True (Game.UI.DailyRewards [0].Checkmark.activeSelf);
		Assert.True (Game.UI.DailyRewards [1].Checkmark.activeSelf);
		Game.Restart ();
		Assert.Null (Game.UI.TodayDailyRewardItem);

		// the next day offers day 2; after day 5 the cycle starts again
		Main.SetRewardMonthDay (0);
		// After SetRewardMonthDay(0) the restart offers DailyRewards[1], and claiming it raises
		// gold from 2 to 6.
		Game.Restart ();
		Assert.True (Game.UI.ClaimRwrd.interactable);
		Assert.Same (Game.UI.DailyRewards [1], Game.UI.TodayDailyRewardItem);
		Game.UI.ClaimReward ();
		Assert.Equal (6, DataSystem.API_GetGold ());
		PlayerPrefs.SetInt ("last_reward_day", 5);
		Main.SetRewardMonthDay (0);
		// With day 5 stored, the offer wraps back to DailyRewards[0].
		Game.Restart ();
		Assert.Same (Game.UI.DailyRewards [0], Game.UI.TodayDailyRewardItem);
	}
}
