/// <summary>
/// Whether this game plays alone, owns a multiplayer room, or joined one.
/// </summary>
public enum NetworkMode
{
	None,
	RoomOwner,
	RoomGuest
}
