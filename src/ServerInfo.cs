/// <summary>
/// Plain data record describing one listed multiplayer room and its occupancy.
/// </summary>
public class ServerInfo
{
	public string name;

	public int maxPlayers;

	public int playingPlayers;

	public int ping;

	public bool isPassword;
}
