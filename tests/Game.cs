using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (a data folder of its own, the start scene, its first frames)
/// and plays it as a player would.
/// </summary>
static class Game
{
	public const float Frame = 1 / 30f;

	public static string DataDir;

	public static void Start ()
	{
		DataDir = Path.Combine (Path.GetTempPath (), "gametest-" + Guid.NewGuid ().ToString ("N"));
		Environment.SetEnvironmentVariable ("GAME_DATA_DIR", DataDir);
		Restart ();
	}

	// A new run of the game on the same data folder. The game keeps static state across scenes of
	// one process, so what a fresh process would have is set back first.
	public static void Restart ()
	{
		Host.Reset ();
		UnityEngine.Random.InitState (7);
		ItemSystem.ItemInfos.Clear ();
		Main.FixedTimeScale = 1;
		MapSystem.curMapID = null;
		MapSystem.bMapReady = false;
		UIGamePlayMain.IsInfMouseDownSafe = false;
		UIGamePlayMain.dragDeltaTapDet = Vector2.zero;
		ArrayController.moveVec = Vector2.zero;
		RaftJoystick.inputDir = Vector3.zero;
		GameScene.Load ();
		Frames (2);
	}

	public static void Frames (int n)
	{
		for (int i = 0; i < n; i++)
			Host.RunFrame (Frame);
		Assert.Empty (Host.Errors);
	}

	public static void Seconds (float s)
	{
		Frames ((int)Math.Ceiling (s / Frame));
	}

	public static UIGamePlayMain UI => UIGamePlayMain.Singleton;

	public static string Notification => UI.NotificationText.text;

	// A menu button's click
	public static void Click (ButtonType type, string data = null)
	{
		DefaultButtonHandler button = new GameObject ("Button").AddComponent<DefaultButtonHandler> ();
		button.BtnType = type;
		button.DataStr = data;
		UI.OnButtonAction (button);
	}

	public static void CreateMap (string name)
	{
		Click (ButtonType.Show_CreateMap);
		UI.Input_NewGameName.text = name;
		Click (ButtonType.CreateMap);
		Frames (2);
	}

	public static int Count (ItemType t) => InventorySystem.Singleton.getItemCount (t);

	// The heading in degrees, 0 to 360
	public static float Yaw (Transform t) => (float)((Math.Atan2 (t.forward.x, t.forward.z) * 180 / Math.PI + 360) % 360);

	public static ItemType Hand => PlayerSystem.Singleton.getActiveItem ();

	// A click on the quick slot that shows the item
	public static void Hold (ItemType t) => UIInventory.Singleton.QuickInventoryItems.First (q => q.HoldingItemType == t).OnClicked ();

	// USE held for some seconds, then let go
	public static void Use (float seconds = 0.1f)
	{
		UI.Clicked_UseItemDown ();
		Seconds (seconds);
		UI.Clicked_UseItemUp ();
		Frames (1);
	}
}
