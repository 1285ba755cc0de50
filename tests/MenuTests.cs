/*
 * Checks the main menu and its side windows: what shows on a cold start, how pause stops and
 * resumes play, that option choices survive a restart, how help topics fill their text, and how a
 * first run sets the GUI scale. Values set through DataSystem, PlayerPrefs or the option handlers
 * are read back after Game.Restart, which shows they were stored and not only applied.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void GameStartsToTheMainMenu ()
	{
		Game.Start ();
		// Gold set before the restart is shown after it, so it is stored.
		DataSystem.API_SetGold (42);
		Game.Restart ();

		Assert.True (Game.UI.WindowMain.activeSelf);
		Assert.False (Game.UI.Hud.activeSelf);
		Assert.False (PlayerMovement.Singleton.gameObject.activeSelf);
		Assert.All (new[] { Game.UI.RevokeDeathWindow, Game.UI.Window_GoldPurchables, Game.UI.MapLoadingScreen, UIMultiplayer.Singleton.MultiplayerWindow },
			w => Assert.False (w.activeSelf));
		Assert.Equal ("42 Gold", Game.UI.GoldAmountLabel.text);
		// Day 1 is today's reward and is not yet claimed; the next day's item is dimmed to alpha
		// 0.6.
		Assert.Equal ("DAY 1", Game.UI.DailyRewards [0].TxtDay.text);
		Assert.Equal ("2 C", Game.UI.DailyRewards [0].TxtAmount.text);
		Assert.False (Game.UI.DailyRewards [0].Checkmark.activeSelf);
		Assert.Same (Game.UI.DailyRewards [0], Game.UI.TodayDailyRewardItem);
		Assert.Equal (0.6f, Game.UI.DailyRewards [1].GetComponent<CanvasGroup> ().alpha);
	}

	[Fact]
	public void PauseAndResumeStopAndRestartTheGame ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		InventorySystem.Singleton.addItem (ItemType.Rope, 2);

		Game.Click (ButtonType.Pause);
		// Pause sets the fixed time scale to 0, so food stays unchanged over 5 simulated seconds.
		Assert.Equal (0, Main.FixedTimeScale);
		Assert.True (Game.UI.Overlay_Menu.activeSelf);
		Assert.True (Game.UI.WindowMain.activeSelf);
		Assert.False (Game.UI.Hud.activeSelf);
		float food = PlayerLifeFunctionsSystem.Singleton.food.cur;
		Game.Seconds (5);
		Assert.Equal (food, PlayerLifeFunctionsSystem.Singleton.food.cur);

		Game.Click (ButtonType.Resume);
		Assert.Equal (1, Main.FixedTimeScale);
		Assert.False (Game.UI.Overlay_Menu.activeSelf);
		Assert.True (Game.UI.Hud.activeSelf);

		// pausing saved the game
		Game.Restart ();
		Game.UI.API_LoadMapNice ("Bay");
		Assert.Equal (2, Game.Count (ItemType.Rope));
	}

	[Fact]
	public void OptionsAreStoredAndReadBack ()
	{
		Game.Start ();
		Game.UI.ChangeGraphicsQuality (2);
		Game.UI.ChangeWaterQuality (1);
		Game.UI.ChangeDifficulity (2);
		Game.UI.SetControllingMode (1);
		Game.UI.Options_OnSensivityChanged (0.4f);
		Game.UI.Options_OnGUIScaleChanged (0.5f);

		// Dropdown value 2 gives the second-highest quality level, and choosing a level by hand
		// hides the automatic chooser.
		Assert.Equal (QualitySettings.names.Length - 2, QualitySettings.GetQualityLevel ());
		Assert.False (Game.UI.AutoQualityChooser.activeSelf);
		Assert.True (Game.UI.WaterQualitis [1].activeSelf);
		Assert.False (Game.UI.WaterQualitis [0].activeSelf);
		// A GUI scale slider at 0.5 gives a 900 by 700 reference resolution, against 800 by 600 on
		// a first run.
		Assert.Equal (new Vector2 (900, 700), Game.UI.CanvasScalerForCanvas1.referenceResolution);
		// Difficulty choice 2 reads back as 3.
		Assert.Equal (3f, Main.GetDifficulityInterpreted ());

		Game.Restart ();
		// The panels for control mode 1 show only after a frame has run.
		Game.Frames (1);
		Assert.True (Game.UI.JoystickSystem.activeSelf);
		Assert.False (Game.UI.ArrayControlSystem.activeSelf);
		Assert.Equal (new Vector2 (900, 700), Game.UI.CanvasScalerForCanvas1.referenceResolution);
		Game.Click (ButtonType.Options);
		Assert.True (Game.UI.OptionsWin.activeSelf);
		Assert.True (Game.UI.Btn_Back.gameObject.activeSelf);
		Assert.Equal (2, Game.UI.GraphicsQualityDropdown.value);
		Assert.Equal (1, Game.UI.WaterQualityDropdown.value);
		Assert.Equal (2, Game.UI.DropdownDifficulity.value);
		Assert.Equal (1, Game.UI.DropdownControllingMode.value);
		Assert.Equal (0.4f, Game.UI.SensivitySlider.value);
		Assert.Equal (0.5f, Game.UI.SliderGUISCale.value);

		Game.Click (ButtonType.Show_MainMenuAkaBack);
		Assert.True (Game.UI.WindowMain.activeSelf);
		Assert.False (Game.UI.OptionsWin.activeSelf);
	}

	[Fact]
	public void HelpTopicsShowTheirText ()
	{
		Game.Start ();
		// the button's click reaches both handlers
		Game.Click (ButtonType.HelpTopics);
		Game.UI.ShowHelpTopicsWindow ();
		Assert.True (Game.UI.WindowHelpTopics.activeSelf);

		// Topic 2 is the shark text; 0 and the out-of-range 99 both leave a single space.
		Game.UI.OnHelpTopicChanged (2);
		Assert.Equal (Game.UI.GetTextForHelpTopics (UIGamePlayMain.HelpTopics.AboutShark), Game.UI.HelpTopicDesc.text);
		Assert.StartsWith ("Shark is very aggressive", Game.UI.HelpTopicDesc.text);
		Game.UI.OnHelpTopicChanged (0);
		Assert.Equal (" ", Game.UI.HelpTopicDesc.text);
		Game.UI.OnHelpTopicChanged (99);
		Assert.Equal (" ", Game.UI.HelpTopicDesc.text);
	}

	[Fact]
	public void FirstRunSetsTheGUIScaleOnceAndTellsAnIPadPlayer ()
	{
		Game.Start ();
		Assert.True (CoreGameplay.Singleton.bIsPlayingFirstTime);
		// The first start marks the game as played for the first time, raises no GUI scale prompt
		// and keeps the default 800 by 600.
		Assert.False (CoreGameplay.Singleton.IsUsingGUIScaleFirstTime ());
		Assert.Equal (new Vector2 (800, 600), Game.UI.CanvasScalerForCanvas1.referenceResolution);

		// Clearing the stored flag makes the next start ask about the GUI scale.
		PlayerPrefs.SetInt ("gui_scale_set", 0);
		Game.Restart ();
		Assert.False (CoreGameplay.Singleton.bIsPlayingFirstTime);
		Assert.StartsWith ("Would you like to change your GUI scale?", Game.Notification);

		PlayerPrefs.SetInt ("gui_scale_set", 0);
		Host.Reset ();
		// The scene is reloaded by hand with the device reported as an iPad, which sets the scale
		// to 0.6 and replaces the question with its own message.
		SystemInfo.deviceModel = "iPad8,1";
		ItemSystem.ItemInfos.Clear ();
		GameScene.Load ();
		Game.Frames (2);
		Assert.Equal (0.6f, DataSystem.GetPlayerGUIScale ());
		Assert.StartsWith ("We improved GUI scale for your iPad.", Game.Notification);
	}
}
