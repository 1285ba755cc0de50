/// <summary>
/// Leaderboards the game reports to; Richests is the only one.
/// </summary>
public enum GameLeaderboard
{
	Richests
}
