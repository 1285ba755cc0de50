/*
 * Writes the running game to one binary file per name in the persistent data folder and reads it
 * back. It also wraps the PlayerPrefs keys for gold, multiplayer name, look sensitivity and GUI
 * scale. save pulls every value from the Singletons of PlayerMovement, PlayerLifeFunctionsSystem,
 * InventorySystem, BuildSystem and PlayerSystem, so all of them must be set first. read starts
 * with clearAll and then rebuilds each part through the same systems' ordinary add and spawn
 * calls. For that reason, the order and width of every field must match between save and read.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Map saves in the data folder, and the player's settings and gold in PlayerPrefs.
/// </summary>
public static class DataSystem
{
	static string path (string name)
	{
		return Path.Combine (Application.persistentDataPath, name);
	}

	public static bool exists (string name)
	{
		return File.Exists (path (name));
	}

	public static bool isMapExisting (string name)
	{
		return exists (name);
	}

	// Save names without ".sav"
	public static List<string> getSavesList ()
	{
		List<string> list = new List<string> ();
		// The list is sorted so the map list shows names in the same order whatever order the file
		// system enumerates them in.
		foreach (string f in Directory.GetFiles (Application.persistentDataPath, "*.sav"))
			list.Add (Path.GetFileNameWithoutExtension (f));
		list.Sort ();
		return list;
	}

	/// <summary>
	/// Layout: player position and turn, the health, food and drink bars, the inventory, the raft
	/// pieces, then the placed objects with their own state. read takes it back in the same order.
	/// </summary>
	public static void save (string name)
	{
		// File.Create truncates an existing file of the same name, so an overwrite never keeps
		// stale trailing bytes.
		using (BinaryWriter bw = new BinaryWriter (File.Create (path (name)))) {
			Vector3 pos = PlayerMovement.Singleton.transform.position;
			bw.Write (pos.x);
			bw.Write (pos.y);
			bw.Write (pos.z);
			// The two view-turn floats are read back by setRotX and then setRotY, in this order.
			bw.Write (PlayerMovement.Singleton.getRotX ());
			bw.Write (PlayerMovement.Singleton.getRotY ());

			PlayerLifeFunctionsSystem.Singleton.health.writeBinary (bw);
			PlayerLifeFunctionsSystem.Singleton.food.writeBinary (bw);
			PlayerLifeFunctionsSystem.Singleton.drink.writeBinary (bw);

			// Each section starts with an Int32 count so that read knows how many records follow.
			// An inventory record is two Int32 values: the type, then the amount.
			bw.Write (InventorySystem.Singleton.items.Count);
			foreach (KeyValuePair<ItemType, int> item in InventorySystem.Singleton.items) {
				bw.Write ((int)item.Key);
				bw.Write (item.Value);
			}

			bw.Write (BuildSystem.Singleton.build.Count);
			// Each piece is five Int32 values, in the argument order of spawnOnGrid, so read can
			// pass them straight through.
			foreach (Buildable b in BuildSystem.Singleton.build) {
				bw.Write ((int)b.type);
				bw.Write (b.gridX);
				bw.Write (b.gridY);
				bw.Write (b.gridZ);
				bw.Write (b.rotIndex);
			}

			bw.Write (PlayerSystem.Singleton.createdObjects.Count);
			foreach (GameObject o in PlayerSystem.Singleton.createdObjects) {
				// Each object is written as its item type, then its position and its rotation as
				// x, y, z, w. Purifier or palm box state follows only on objects that carry those
				// components. read finds that state only if createItemOfType returns an object
				// with the same components.
				bw.Write ((int)ItemSystem.findItemTypeForObject (o));
				Vector3 p = o.transform.position;
				Quaternion q = o.transform.rotation;
				bw.Write (p.x);
				bw.Write (p.y);
				bw.Write (p.z);
				bw.Write (q.x);
				bw.Write (q.y);
				bw.Write (q.z);
				bw.Write (q.w);
				WaterPurifier wp = o.GetComponent<WaterPurifier> ();
				if (wp != null)
					wp.writeTo (bw);
				PalmBox pb = o.GetComponent<PalmBox> ();
				if (pb != null)
					pb.writeTo (bw);
			}
		}
	}

	public static void read (string name)
	{
		using (FileStream fs = File.OpenRead (path (name))) {
			read (fs);
		}
	}

	public static void read (Stream s)
	{
		// Clearing first stops a load from stacking on top of the current raft, inventory and
		// placed objects.
		clearAll ();
		// The reader is not disposed here, so the caller's stream stays open. read(string) closes
		// its own FileStream.
		BinaryReader br = new BinaryReader (s);

		// The position is held back and applied at the end, so the player is placed only after the
		// raft and the objects exist again.
		Vector3 pos = new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
		PlayerMovement.Singleton.setRotX (br.ReadSingle ());
		PlayerMovement.Singleton.setRotY (br.ReadSingle ());

		PlayerLifeFunctionsSystem.Singleton.health.readBinary (br);
		PlayerLifeFunctionsSystem.Singleton.food.readBinary (br);
		PlayerLifeFunctionsSystem.Singleton.drink.readBinary (br);

		int n = br.ReadInt32 ();
		for (int i = 0; i < n; i++)
			InventorySystem.Singleton.addItem ((ItemType)br.ReadInt32 (), br.ReadInt32 (), false);

		n = br.ReadInt32 ();
		// isLocal is false, so a loaded piece is not reported to NetworkManager as a local build.
		// C# evaluates arguments left to right, so the four reads fill x, y, z and rotIndex in
		// file order.
		for (int i = 0; i < n; i++)
			BuildSystem.Singleton.spawnOnGrid ((BuildableType)br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 (), br.ReadInt32 (), false);

		n = br.ReadInt32 ();
		for (int i = 0; i < n; i++) {
			// The same left-to-right evaluation fills the position as x, y, z and the rotation as
			// x, y, z, w, matching save.
			GameObject o = ItemSystem.createItemOfType ((ItemType)br.ReadInt32 ());
			o.transform.position = new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
			o.transform.rotation = new Quaternion (br.ReadSingle (), br.ReadSingle (), br.ReadSingle (), br.ReadSingle ());
			WaterPurifier wp = o.GetComponent<WaterPurifier> ();
			if (wp != null)
				wp.readFrom (br);
			PalmBox pb = o.GetComponent<PalmBox> ();
			if (pb != null)
				pb.readFrom (br);
		}

		PlayerMovement.Singleton.setPlayerPosition (pos);
	}

	// Empties the inventory and removes the raft and the placed objects
	public static void clearAll ()
	{
		InventorySystem.Singleton.deleteAllItems ();
		// ToArray takes a copy because deleteOnGrid removes entries from build; looping over the
		// live list while it changes would throw.
		foreach (Buildable b in BuildSystem.Singleton.build.ToArray ())
			BuildSystem.Singleton.deleteOnGrid (b.type, b.gridX, b.gridY, b.gridZ, b.rotIndex);
		// The list is emptied afterwards so that a later save cannot write objects that are queued
		// for destruction.
		foreach (GameObject o in PlayerSystem.Singleton.createdObjects)
			Object.Destroy (o);
		PlayerSystem.Singleton.createdObjects.Clear ();
	}

	public static int API_GetGold ()
	{
		// GetInt returns 0 when no gold has ever been stored.
		return PlayerPrefs.GetInt ("gold");
	}

	public static void API_SetGold (int gold)
	{
		PlayerPrefs.SetInt ("gold", gold);
	}

	public static string Multiplayer_GetName ()
	{
		// Returns an empty string until a name has been set.
		return PlayerPrefs.GetString ("multiplayer_name", string.Empty);
	}

	public static void Multiplayer_SetName (string name)
	{
		PlayerPrefs.SetString ("multiplayer_name", name);
	}

	public static float GetPlayerSensivity ()
	{
		// Returns 1 until a sensitivity has been saved.
		return PlayerPrefs.GetFloat ("sensivity", 1f);
	}

	public static void SetPlayerSensivity (float val)
	{
		PlayerPrefs.SetFloat ("sensivity", val);
	}

	public static float GetPlayerGUIScale ()
	{
		// Returns 0 until a scale is saved. CoreGameplay tracks the first scale choice under its
		// own gui_scale_set key.
		return PlayerPrefs.GetFloat ("gui_scale", 0f);
	}

	public static void SetPlayerGUISCale (float val)
	{
		PlayerPrefs.SetFloat ("gui_scale", val);
	}
}
