/*
 * Tracks which map is current and whether it is ready, creating, loading and saving it through
 * DataSystem in a file named after the map id. bMapReady is cleared while a map is being replaced
 * and set again once loading or creation finishes. autoSaveGame refuses to save while it is false.
 * Saves run every 60 seconds, on quit and on pause, and are skipped when auto save is disabled.
 */
using UnityEngine;

public class MapSystem : ISystem 
{
	public static MapSystem Singleton;

	public static string curMapID;
	public static bool bMapReady = false;

	public static Vector3 lastSavedPlayerPos;

	private void OnApplicationQuit()
	{
        autoSaveGame();
	}

    private void OnApplicationPause(bool paused)
    {
        // Only entering pause saves; resuming does nothing. The map screenshot is taken only when
        // auto save is on.
        if (paused)
		{
			autoSaveGame ();

			if (InGameScreenshoot.Singleton != null)
			{
				if (NetworkManager.isAutoSaveEnabled ()) {
					InGameScreenshoot.Singleton.TakeMapScreenshoot (curMapID);
				}
			}

		}
    }


    public override void Init ()
	{
		Singleton = this;
		IsLoaded = true;

		// First runs 60 seconds after Init, then every 60 seconds. The method is found by name, so
		// renaming autoSaveGame breaks it.
		InvokeRepeating ("autoSaveGame", 60, 60);
	}



	/// <summary>
	/// Clears the inventory, then returns a single hook. Health is set to 50, while drink and food
	/// are only raised to 40 and 30.
	/// </summary>
	public void restorePlayerAfterDeath()
	{
		PlayerMovement.Singleton.setPlayerPosition (PlayerMovement.Singleton.pozition);

		InventorySystem.Singleton.deleteAllItems ();

		SharkAI.moveSharkSomewhereElse ();

		PlayerLifeFunctionsSystem.Singleton.setHealth (50);
		PlayerLifeFunctionsSystem.Singleton.setDrinkIfLower (40);
		PlayerLifeFunctionsSystem.Singleton.setFoodIfLower (30);

		if (InventorySystem.Singleton.getItemCount (ItemType.Hook) == 0)
		{			
			InventorySystem.Singleton.addItem (ItemType.Hook, 1, false);
		}

	}

	/// <summary>
	/// Keeps the inventory and raises drink only to 25.
	/// </summary>
	public void restorePlayerNiceAfterDeath()
	{
		PlayerMovement.Singleton.setPlayerPosition (PlayerMovement.Singleton.pozition);

		SharkAI.moveSharkSomewhereElse ();

		PlayerLifeFunctionsSystem.Singleton.setHealth (50);
		PlayerLifeFunctionsSystem.Singleton.setDrinkIfLower (25);
		PlayerLifeFunctionsSystem.Singleton.setFoodIfLower (30);
	}

	public void autoSaveGame()
	{
		if (PlayerMovement.Singleton == null)
			return;
		if (!bMapReady) 
		{
			Debug.Log ("NOT SAVING BECAUSE MAP IS CHANGING");
			return;
		}
		PlayerMovement.Singleton.isInWater ();
		lastSavedPlayerPos = PlayerMovement.Singleton.transform.position;
		API_SaveCurrentMapProgress ();
	}

    public static void API_SaveCurrentMapProgress()
    {
        if (!NetworkManager.isAutoSaveEnabled ()) {
            return;
        }

        DataSystem.save(curMapID + ".sav");
    }

	public static void onMapLoaded() {
		CoreGameplay.Singleton.SendToAll_OnMapLoaded ();

		bMapReady = true;

		if (InventorySystem.Singleton.getItemCount (ItemType.Hook) == 0)
		{
			InventorySystem.Singleton.addItem (ItemType.Hook, 1, false);
		}
	}

    /// <summary>
    /// The map is marked ready only in onMapLoaded, after the save has been read.
    /// </summary>
    public static void API_LoadMap(string id)
    {
        bMapReady = false;
        curMapID = id;

        PlayerSystem.Singleton.enablePlayerMovement();
        DataSystem.read(id + ".sav");

        onMapLoaded ();
    }

	public static void API_LoadMap(System.IO.Stream s)
	{
		curMapID = null;

		PlayerSystem.Singleton.enablePlayerMovement();
		DataSystem.read(s);

		onMapLoaded ();
	}




    public static bool API_CreateMap(string id)
    {
        bMapReady = false;
        curMapID = id;

        // Old data is cleared before the start raft, hook and floating items are created. The
        // fresh map is saved before it is broadcast as loaded and marked ready.
        DataSystem.clearAll();
		UIInventory.Singleton.API_ResetUIQuickInventory ();

        BuildSystem.Singleton.createStartRaft();

        PlayerSystem.Singleton.enablePlayerMovement();
        SharkAI.moveSharkSomewhereElse();

        PlayerMovement.Singleton.setPlayerPosition(new Vector3(0, 2.0f, 0));

        InventorySystem.Singleton.addItem(ItemType.Hook, 1, false);
        PlayerSystem.Singleton.setActiveItem(ItemType.Hook, true);

		PlayerLifeFunctionsSystem.Singleton.onMapCreated ();

		ItemSystem.Singleton.resetFloatingItems ();

		DataSystem.save(id + ".sav");

        CoreGameplay.Singleton.SendToAll_OnMapLoaded();
		bMapReady = true;

        ScoreSystem.ReportFinishedAchievment(GameAchievment.FirstMap);

        return true;
    }
}
