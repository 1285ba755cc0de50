/// <summary>
/// Outcome of a TCPRoomRequest; updateTCP pumps only while StateInProgress.
/// </summary>
public enum RoomRequestState
{
	StateInProgress,
	Ready,
	Error
}
