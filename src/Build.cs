using UnityEngine;

/// <summary>
/// One local change queued by UDPGameConnection until the server acknowledges its buildSequence.
/// </summary>
public class Build {
	public UpdateType ut;
	public BuildableType type;
	public int x, y, z, rotIndex;
	public ItemType iType;
	public Vector3 pos;
	public Quaternion rot;
	public int buildSequence;
}
