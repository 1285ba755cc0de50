using System.Collections.Generic;
using UnityEngine;

//raft pieces on a grid: cells of CellSize horizontally and LevelHeight per level
public class BuildSystem : ISystem
{
	public static BuildSystem Singleton;

	public const float CellSize = 1.5f;
	public const float LevelHeight = 2.0f;

	//indexed by (int)BuildableType; each prefab carries a Buildable
	public GameObject[] buildablePrefabs;

	public List<Buildable> build = new List<Buildable>();

	//the raft's extent in world units
	public float minX, maxX, minZ, maxZ;

	int selectedType = 0;
	int selectedRot = 0;

	void Awake()
	{
		Singleton = this;
	}

	public override void Init()
	{
		Singleton = this;
		IsLoaded = true;
	}

	public Buildable spawnOnGrid(BuildableType type, int x, int y, int z, int rotIndex, bool isLocal)
	{
		int i = (int)type;
		if (buildablePrefabs == null || i < 0 || i >= buildablePrefabs.Length || buildablePrefabs[i] == null)
		{
			Debug.Log("BuildSystem::spawnOnGrid: no prefab for " + type);
			return null;
		}

		GameObject go = Instantiate(buildablePrefabs[i]);
		go.transform.position = new Vector3(x * CellSize, y * LevelHeight, z * CellSize);
		go.transform.rotation = Quaternion.Euler(0, rotIndex * 90, 0);
		go.SetActive(true);

		Buildable b = go.GetComponent<Buildable>();
		if (b == null)
			b = go.AddComponent<Buildable>();
		b.type = type;
		b.gridX = x;
		b.gridY = y;
		b.gridZ = z;
		b.rotIndex = rotIndex;
		build.Add(b);
		updateExtent();

		if (isLocal && NetworkManager.Singleton != null)
			NetworkManager.Singleton.onLocalPlayerBuild(type, x, y, z, rotIndex);
		return b;
	}

	public void deleteOnGrid(BuildableType type, int x, int y, int z, int rotIndex)
	{
		Buildable b = build.Find(p => p.type == type && p.gridX == x && p.gridY == y && p.gridZ == z && p.rotIndex == rotIndex);
		if (b == null)
			return;
		build.Remove(b);
		Destroy(b.gameObject);
		updateExtent();
	}

	//the map's starting 3x3 floor
	public void createStartRaft()
	{
		for (int x = -1; x <= 1; x++)
			for (int z = -1; z <= 1; z++)
				spawnOnGrid(BuildableType.Floor, x, 0, z, 0, false);
	}

	void updateExtent()
	{
		if (build.Count == 0)
		{
			minX = maxX = minZ = maxZ = 0;
			return;
		}
		minX = float.MaxValue;
		maxX = float.MinValue;
		minZ = float.MaxValue;
		maxZ = float.MinValue;
		foreach (Buildable b in build)
		{
			minX = Mathf.Min(minX, (b.gridX - 0.5f) * CellSize);
			maxX = Mathf.Max(maxX, (b.gridX + 0.5f) * CellSize);
			minZ = Mathf.Min(minZ, (b.gridZ - 0.5f) * CellSize);
			maxZ = Mathf.Max(maxZ, (b.gridZ + 0.5f) * CellSize);
		}
	}

	//the hammer builds the selected piece, turned as selected, on the cell in front of the player
	public override void OnUseEnd(float time)
	{
		Buildable b = getActiveBuildable();
		if (b == null)
			return;
		int x, y, z;
		cellInFront(out x, out y, out z);
		if (!build.Exists(p => p.type == b.type && p.gridX == x && p.gridY == y && p.gridZ == z && p.rotIndex == selectedRot))
			spawnOnGrid(b.type, x, y, z, selectedRot, true);
	}

	//the last piece built on the cell in front of the player, or null
	public Buildable findInFront()
	{
		int x, y, z;
		cellInFront(out x, out y, out z);
		return build.FindLast(p => p.gridX == x && p.gridY == y && p.gridZ == z);
	}

	//the cell one cell ahead of the player, on the level he stands on
	void cellInFront(out int x, out int y, out int z)
	{
		Vector3 v = PlayerSystem.inFront(CellSize);
		x = Mathf.RoundToInt(v.x / CellSize);
		y = Mathf.FloorToInt(v.y / LevelHeight);
		z = Mathf.RoundToInt(v.z / CellSize);
	}

	//the selected piece's prefab Buildable while the hammer is in hand, else null
	public Buildable getActiveBuildable()
	{
		if (PlayerSystem.Singleton == null || PlayerSystem.Singleton.getActiveItem() != ItemType.Hammer)
			return null;
		if (buildablePrefabs == null || selectedType >= buildablePrefabs.Length || buildablePrefabs[selectedType] == null)
			return null;
		return buildablePrefabs[selectedType].GetComponent<Buildable>();
	}

	public void selectedNextBuildable()
	{
		selectedType = (selectedType + 1) % typeCount();
		onSelectionChanged();
	}

	public void selectedPrevBuildable()
	{
		selectedType = (selectedType + typeCount() - 1) % typeCount();
		onSelectionChanged();
	}

	public void selectedNextRotation()
	{
		selectedRot = (selectedRot + 1) % 4;
	}

	static int typeCount()
	{
		return System.Enum.GetValues(typeof(BuildableType)).Length;
	}

	//the buildable window only re-renders when it opens, so refresh the shown name here
	void onSelectionChanged()
	{
		if (UIInventory.Singleton != null)
			UIInventory.Singleton.ReRenderBuildableWindow();
	}
}
