using UnityEngine;

//a raft piece placed on the build grid
public class Buildable : MonoBehaviour
{
	public BuildableType type;
	public int gridX;
	public int gridY;
	public int gridZ;
	public int rotIndex;
}
