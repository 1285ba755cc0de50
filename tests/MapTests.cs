/*
 * Drives the game through the life of a map: creating one by name, refusing bad names, listing and
 * opening saved maps, and checking both what a save holds and when one is written. Each test
 * begins with Game.Start and creates or loads maps by name. It then reads state back from the
 * singletons, the UI and the files in Game.DataDir. A save is checked either by Game.Restart plus
 * API_LoadMapNice, or by reading the .sav bytes directly so the running game is left alone.
 */
using UnityEngine.UI;
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	[Fact]
	public void NewMapStartsOnTheRaftWithTheHookAndIsSaved ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");

		// A fresh map holds exactly one hook, already in hand, nine start-raft build pieces and a
		// full food bar, and its save file exists before any play.
		Assert.Equal (1, Game.Count (ItemType.Hook));
		Assert.Equal (ItemType.Hook, PlayerSystem.Singleton.getActiveItem ());
		Assert.Equal (9, BuildSystem.Singleton.build.Count);
		Assert.Equal (1f, PlayerLifeFunctionsSystem.Singleton.getFracFood (), 2);
		Assert.True (GameObject.FindGameObjectsWithTag ("Items").Length >= 15);
		Assert.True (File.Exists (Path.Combine (Game.DataDir, "Bay.sav")));
		Assert.True (Game.UI.Hud.activeSelf);
		Assert.False (Game.UI.MapLoadingScreen.activeSelf);
		Assert.True (PlayerMovement.Singleton.gameObject.activeInHierarchy);
	}
}

public class MapNameTests
{
	[Fact]
	public void EmptyOrTakenNamesAreRefused ()
	{
		Game.Start ();
		Game.CreateMap ("");
		// An empty name is refused before any map is made, so no current map id is set.
		Assert.Equal ("Name too short.", Game.Notification);
		Assert.Null (MapSystem.curMapID);

		Game.CreateMap ("Bay");
		// The second call with the same name meets the save written by the first.
		Game.CreateMap ("Bay");
		Assert.Equal ("Map exists. Choose another name.", Game.Notification);
	}
}

public class MapListTests
{
	[Fact]
	public void SavedMapsAreListedSelectedAndPlayed ()
	{
		Game.Start ();
		Game.CreateMap ("Green_Bay");
		InventorySystem.Singleton.addItem (ItemType.Scrap, 3);
		// Pausing writes the save, so Green_Bay's save keeps the 3 scrap that are checked once it
		// is played again.
		Game.Click (ButtonType.Pause);
		Game.CreateMap ("Cove");

		Game.UI.ShowLocalMaps ();
		Transform list = Game.UI.ScrollView_GameList.content;
		Assert.True (Game.UI.WindowGameList.activeSelf);
		Assert.Equal (2, list.childCount);
		Assert.Equal ("Cove", list.GetChild (0).GetChild (0).GetComponent<Text> ().text);
		// The underscore in the map id shows as a space in the list, and in upper case in the
		// detail column once the map is selected.
		Assert.Equal ("Green Bay", list.GetChild (1).GetChild (0).GetComponent<Text> ().text);
		DefaultButtonHandler button = list.GetChild (1).GetComponent<DefaultButtonHandler> ();
		Assert.Equal (ButtonType.LoadMap, button.BtnType);

		Game.UI.OnButtonAction (button);
		Assert.Equal ("GREEN BAY", Game.UI.LocalMapName.text);
		Assert.True (Game.UI.LocalMapInfoColumn.activeSelf);
		Assert.NotNull (Game.UI.mapPreviewTex.texture);
		Assert.True (Game.UI.mapPreviewTex.gameObject.activeSelf);

		Game.UI.PlaySelectedMap ();
		// Two frames pass before the chosen map becomes current.
		Game.Frames (2);
		Assert.Equal ("Green_Bay", MapSystem.curMapID);
		Assert.Equal (3, Game.Count (ItemType.Scrap));
		Assert.False (Game.UI.WindowGameList.activeSelf);

		// a list shown again replaces its buttons; a map without a picture hides the preview
		Game.UI.ShowLocalMaps ();
		Assert.Equal (2, list.childCount);
		// With Cove's picture file removed, selecting Cove hides the preview image.
		System.IO.File.Delete (System.IO.Path.Combine (Game.DataDir, "Cove.png"));
		Game.UI.OnSelectedLocalMap ("Cove");
		Assert.False (Game.UI.mapPreviewTex.gameObject.activeSelf);
	}

	[Fact]
	public void NoSavesOpensTheNewGameWindow ()
	{
		Game.Start ();
		Game.UI.ShowLocalMaps ();
		Assert.True (Game.UI.WindowNewGame.activeSelf);
		Assert.False (Game.UI.WindowGameList.activeSelf);
		Assert.Equal ("You have no maps, create a new map!", Game.Notification);
	}
}

public class SaveTests
{
	[Fact]
	public void TheSaveHoldsTheWholeMapState ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		InventorySystem.Singleton.addItem (ItemType.Plank, 7);
		// A wall at grid x 2, y 0, z 1 with rotation index 3; after the reload it is the tenth
		// build piece beside the nine of the start raft.
		BuildSystem.Singleton.spawnOnGrid (BuildableType.Wall, 2, 0, 1, 3, true);
		GameObject purifier = ItemSystem.createItemOfType (ItemType.WaterPurifier);
		purifier.transform.position = new Vector3 (1, 0.5f, 1);
		GameObject palm = ItemSystem.createItemOfType (ItemType.PalmBox);
		palm.transform.position = new Vector3 (-1, 0.5f, 0);
		// One frame passes before the purifier and the palm box are started.
		Game.Frames (1);
		purifier.GetComponent<WaterPurifier> ().startPurifier ();
		palm.GetComponent<PalmBox> ().startGrowing ();
		Game.Seconds (10);
		PlayerLifeFunctionsSystem.Singleton.setHealth (42);
		PlayerMovement.Singleton.setRotX (30);
		Vector3 pos = PlayerMovement.Singleton.transform.position;
		// Read just before the save, so the reloaded timer must match it to one decimal.
		float timeLeft = purifier.GetComponent<WaterPurifier> ().timeLeft;
		MapSystem.Singleton.autoSaveGame ();

		Game.Restart ();
		Game.UI.API_LoadMapNice ("Bay");
		Game.Frames (1);
		Assert.Equal (42, PlayerLifeFunctionsSystem.Singleton.health.cur, 1);
		Assert.Equal (pos, PlayerMovement.Singleton.transform.position);
		Assert.Equal (30, PlayerMovement.Singleton.getRotX (), 0);
		Assert.Equal (7, Game.Count (ItemType.Plank));
		Assert.Equal (1, Game.Count (ItemType.Hook));
		// The hook comes back in the inventory but not in hand until it is held again.
		Assert.Equal (ItemType.None, Game.Hand);
		Game.Hold (ItemType.Hook);
		Assert.Equal (ItemType.Hook, Game.Hand);
		Assert.Equal (10, BuildSystem.Singleton.build.Count);
		Assert.Contains (BuildSystem.Singleton.build, b => b.type == BuildableType.Wall && b.gridX == 2 && b.gridZ == 1 && b.rotIndex == 3);
		// createdObjects keeps the order of creation: purifier first, palm box second.
		Assert.Equal (2, PlayerSystem.Singleton.createdObjects.Count);
		WaterPurifier wp = PlayerSystem.Singleton.createdObjects [0].GetComponent<WaterPurifier> ();
		Assert.Equal (WaterPurifierState.Purifying, wp.state);
		Assert.Equal (timeLeft, wp.timeLeft, 1);
		Assert.Equal (new Vector3 (1, 0.5f, 1), wp.transform.position);
		PalmBox pb = PlayerSystem.Singleton.createdObjects [1].GetComponent<PalmBox> ();
		Assert.Equal (PalmBoxState.Growing, pb.state);
		Assert.True (pb.transform.GetChild (0).gameObject.activeSelf);
	}

	[Fact]
	public void AutosaveExitPauseAndQuitSave ()
	{
		Game.Start ();
		Game.CreateMap ("Bay");
		// Restarts, reloads Bay and returns its rope count, then adds one rope, so each later save
		// stage should report one more than the one before: 1, 2, 3, 4.
		System.Func<int> savedRope = () => {
			Game.Restart ();
			Game.UI.API_LoadMapNice ("Bay");
			int n = Game.Count (ItemType.Rope);
			InventorySystem.Singleton.addItem (ItemType.Rope, 1);
			return n;
		};

		InventorySystem.Singleton.addItem (ItemType.Rope, 1);
		Game.Seconds (58);
		// After 58 s the file on disk still shows no rope, so no autosave has run yet; after 3
		// more seconds, 61 in all, the reloaded save holds the rope.
		Assert.Equal (0, savedRopeWithoutReload ());
		Game.Seconds (3);
		Assert.Equal (1, savedRope ());

		// Pausing, quitting and the exit button each save in turn, and the pause also writes the
		// map's png picture.
		Host.Pause (true);
		Assert.Equal (2, savedRope ());
		Assert.True (System.IO.File.Exists (System.IO.Path.Combine (Game.DataDir, "Bay.png")));

		Host.Quit ();
		Assert.Equal (3, savedRope ());

		Game.UI.Clicked_ExitGame ();
		Assert.True (Host.QuitRequested);
		Assert.Equal (4, savedRope ());
	}

	/// <summary>
	/// Reads Bay.sav straight from disk without a restart, so the game keeps running.
	/// </summary>
	static int savedRopeWithoutReload ()
	{
		using (var r = new System.IO.BinaryReader (System.IO.File.OpenRead (System.IO.Path.Combine (Game.DataDir, "Bay.sav")))) {
			// Skips a fixed 5 * 4 + 6 * 4 = 44 bytes to reach the count of item entries. Each
			// entry is an int32 item type followed by an int32 amount; the first rope entry's
			// amount is returned, or 0 when none is found.
			r.BaseStream.Position = 5 * 4 + 6 * 4;
			int n = r.ReadInt32 ();
			for (int i = 0; i < n; i++)
				if ((ItemType)r.ReadInt32 () == ItemType.Rope)
					return r.ReadInt32 ();
				else
					r.ReadInt32 ();
			return 0;
		}
	}
}
