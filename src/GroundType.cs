/// <summary>
/// Ground kinds told apart: open water or the wooden raft.
/// </summary>
public enum GroundType
{
	Water,
	WoodRaft
}
