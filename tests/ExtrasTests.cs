/*
 * Drives the game through the Game helper and checks what a player sees: UI texts, the
 * notification line and the gold balance, plus the lists that record opened URLs, reported scores
 * and quit requests. Answers from outside services, such as Advertisement.NextResult and
 * FB.NextShareResult, are set just before the call they affect. The tests cover sleeping for gold
 * or for an ad, the rating, share, invite, premium-map, credits and exit windows, Main's helpers,
 * and the bytes PacketHelper writes into its shared tmp buffer.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class SleepTests
{
	[Fact]
	public void SleepingInTheBedPassesHoursForGold ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		GameObject bed = ItemSystem.createItemOfType (ItemType.Bed);
		Game.Frames (1);
		MyButton3D button = bed.GetComponent<BedScript> ().but;
		Assert.Equal ("Sleep", button.transform.GetChild (0).GetComponent<Text> ().text);

		button.MyOnClick ();
		Assert.True (Game.UI.SleepingWindow.activeSelf);
		// Half the slider reads as 12 hours at one gold per hour.
		Game.UI.OnSleepingTimeSliderChanged (0.5f);
		Assert.Equal ("12 h", Game.UI.SleepingTxtTime.text);
		Assert.Equal ("-12 Gold", Game.UI.SleepingTxtPriceGold.text);

		// With the clock at 22.7, health at 50 and 15 gold, a 12-hour sleep leaves 15 - 12 = 3
		// gold and adds 12 health. The clock lands on exactly 10, not 34.7 - 24 = 10.7.
		CoreGameplay.Singleton.timeofdaymanager.timeline = 22.7f;
		PlayerLifeFunctionsSystem.Singleton.health.set (50);
		// Option 0 pays in gold. With no gold the sleep is refused and the window stays open.
		Game.UI.RequestSleep (0);
		Assert.Equal ("Not enough gold!", Game.Notification);
		Assert.True (Game.UI.SleepingWindow.activeSelf);

		Main.GiveGold (15);
		Game.UI.RequestSleep (0);
		Assert.Equal (3, DataSystem.API_GetGold ());
		Assert.Equal (10, CoreGameplay.Singleton.timeofdaymanager.timeline);
		Assert.Equal (62, PlayerLifeFunctionsSystem.Singleton.health.cur);
		Assert.Equal ("You slept for 12 hours.", Game.Notification);
		Assert.False (Game.UI.SleepingWindow.activeSelf);
		Assert.Contains (Social.Reported, r => r.id.EndsWith ("GoToSleep"));

		// Reopened, the window reads 1 h, so option 1, the ad, sleeps one hour. A skipped ad
		// leaves the clock at 10; a finished one moves it to 11 and leaves the 3 gold as they are.
		Game.UI.ShowSleepingWindow ();
		Assert.Equal ("1 h", Game.UI.SleepingTxtTime.text);
		Advertisement.NextResult = ShowResult.Skipped;
		Game.UI.RequestSleep (1);
		Assert.Equal (10, CoreGameplay.Singleton.timeofdaymanager.timeline);
		Advertisement.NextResult = ShowResult.Finished;
		Game.UI.RequestSleep (1);
		Assert.Equal (11, CoreGameplay.Singleton.timeofdaymanager.timeline);
		Assert.Equal (3, DataSystem.API_GetGold ());
	}
}

public class ExtraWindowTests
{
	[Fact]
	public void RatingStarsLightUpAndGoodRatingsOpenTheStore ()
	{
		Game.Start ();
		Game.UI.ShowRatingWindow ();
		// Four stars colour indices 0 to 3 and leave index 4 different. The window then closes by
		// itself within 0.6 s (18 frames), opens one URL and stores the app version.
		Game.UI.Rating_OnPointerDownOnStar (4);
		Assert.Equal (new Color (1f, 0.7254902f, 0f, 1f), Game.UI.RatingStars [3].color);
		Assert.NotEqual (Game.UI.RatingStars [3].color, Game.UI.RatingStars [4].color);
		Assert.True (Game.UI.Window_GameRating.activeSelf);
		Game.Seconds (0.6f);
		Assert.False (Game.UI.Window_GameRating.activeSelf);
		Assert.Equal ("Thank you for your feedback!", Game.Notification);
		Assert.Single (Application.OpenedURLs);
		Assert.Equal (Application.version, PlayerPrefs.GetString ("rated_ver"));

		Game.UI.ShowRatingWindow ();
		// Three stars close the window but open no URL.
		Game.UI.Rating_OnPointerDownOnStar (3);
		Game.Seconds (0.6f);
		Assert.Single (Application.OpenedURLs);
	}

	[Fact]
	public void ShareAndInvitesAnswerByTheDialogResult ()
	{
		Game.Start ();
		// With no result set beforehand, the share dialog answers as cancelled.
		Game.UI.ShareFeedShare ();
		Assert.Equal ("Cancelled!", Game.Notification);
		FB.NextShareResult = new FakeResult { Cancelled = false, Error = "network" };
		Game.UI.ShareFeedShare ();
		Assert.Equal ("Error!", Game.Notification);
		FB.NextShareResult = new FakeResult { Cancelled = false };
		Game.UI.ShareFeedShare ();
		Assert.Equal ("Thank you!", Game.Notification);

		Game.UI.OpenInvitingFriendsDialog ();
		Assert.Equal ("Cancelled!", Game.Notification);
		FB.NextAppRequestResult = new FakeResult { Cancelled = false };
		Game.UI.OpenInvitingFriendsDialog ();
		Assert.Equal ("No one has been invited!", Game.Notification);
		// Five new names earn 1 gold. Then, of a and f, only f is new, so one friend counts and
		// earns nothing.
		FB.NextAppRequestResult = new FakeResult { Cancelled = false, To = new List<string> { "a", "b", "c", "d", "e" } };
		Game.UI.OpenInvitingFriendsDialog ();
		Assert.Equal (1, DataSystem.API_GetGold ());
		Assert.StartsWith ("You invited 5 new friends. You earned: 1 Gold.", Game.Notification);
		FB.NextAppRequestResult = new FakeResult { Cancelled = false, To = new List<string> { "a", "f" } };
		Game.UI.OpenInvitingFriendsDialog ();
		Assert.StartsWith ("You invited 1 new friends. You earned: 0 Gold.", Game.Notification);
		Assert.Equal (1, DataSystem.API_GetGold ());
	}

	[Fact]
	public void PremiumMapsPreviewCreditsAndExit ()
	{
		Game.Start ();
		Game.UI.ShowPremiumMapsWindow ();
		Game.Frames (2);
		Assert.True (Game.UI.PremiumMapWindow.activeSelf);
		RawImage preview = Game.UI.streamableImagesToFetch [0].image;
		Assert.NotNull (preview.texture);

		Game.UI.ShowImagePreviewWindow (preview);
		Assert.True (Game.UI.ImagePreviewWin.activeSelf);
		Assert.Same (preview.texture, Game.UI.ImagePreviewTex.texture);
		Game.UI.ClsoeImagePreviewWindow ();
		// Passing a rating star instead of a fetched preview leaves the preview window shut.
		Game.UI.ShowImagePreviewWindow (Game.UI.RatingStars [0]);
		Assert.False (Game.UI.ImagePreviewWin.activeSelf);

		Game.UI.CREDITS_ShowCreditWindow ();
		Assert.True (Game.UI.CredtisWindow.activeSelf);
		Game.UI.CREDITS_HideCreditsWindow ();
		Assert.False (Game.UI.CredtisWindow.activeSelf);

		Game.UI.Clicked_ExitGame ();
		Assert.True (Host.QuitRequested);
	}
}

public class HelperTests
{
	[Fact]
	public void MainHelpersGiveExactValues ()
	{
		// Gives seconds since the Unix epoch for midnight of the given day. MD5 comes back as 32
		// lowercase hex digits, but empty input gives an empty string.
		Assert.Equal (1486857600, Main.UnixTimestampFromDateTime (new System.DateTime (2017, 2, 12)));
		Assert.Equal ("900150983cd24fb0d6963f7d28e17f72", Main.GetMD5Hash ("abc"));
		Assert.Equal ("", Main.GetMD5Hash (""));
		// A space goes before each later capital and before a run of digits.
		Assert.Equal ("Salt Water Mug", UINewItemQueue.HELPER_FormatFixEnumStringToSpaced ("SaltWaterMug"));
		Assert.Equal ("Item Net 2", UINewItemQueue.HELPER_FormatFixEnumStringToSpaced ("ItemNet2"));

		Game.Start ();
		Assert.Equal (1f, Main.GetDifficulityInterpreted ());
		PlayerPrefs.SetInt ("difficulity", 2);
		Assert.Equal (3f, Main.GetDifficulityInterpreted ());
		Main.SetRewardDayNum ();
		Main.SetRewardDayNum ();
		Assert.Equal (2, Main.GetLastRewardDayNum ());
	}

	[Fact]
	public void PacketsHaveTheirLayout ()
	{
		// A four-letter tag comes first, byte 4 holds the total n, and the text starts at index 5
		// followed by a zero: 4 + 1 + 5 + 1 = 11.
		int n = PacketHelper.constructPacketGetRooms ("abcde");
		Assert.Equal (11, n);
		Assert.Equal (new byte[] { (byte)'G', (byte)'T', (byte)'R', (byte)'S', 11, (byte)'a' }, PacketHelper.tmp [..6]);
		Assert.Equal (0, PacketHelper.tmp [10]);

		// Three zero bytes follow the length byte, so the text starts at index 8.
		n = PacketHelper.constructPacketGetMapData ("pass");
		Assert.Equal (13, n);
		Assert.Equal (new byte[] { (byte)'G', (byte)'T', (byte)'M', (byte)'P', 13, 0, 0, 0, (byte)'p' }, PacketHelper.tmp [..9]);

		// Each text ends in a zero byte. An empty text still costs that byte: ab plus an empty
		// text gives 5 + 3 + 1 = 9.
		n = PacketHelper.constructPacketCreateRoom ("ab", "xy");
		Assert.Equal (11, n);
		Assert.Equal (new byte[] { (byte)'C', (byte)'T', (byte)'R', (byte)'M', 11, (byte)'a', (byte)'b', 0, (byte)'x', (byte)'y', 0 }, PacketHelper.tmp [..11]);
		n = PacketHelper.constructPacketJoinRoom ("ab", "");
		Assert.Equal (9, n);
		Assert.Equal ((byte)'J', PacketHelper.tmp [0]);
		Assert.Equal (9, PacketHelper.tmp [4]);
	}
}
