using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the server list.
/// </summary>
public class ServerItem : MonoBehaviour {
	public ServerInfo info;
	public Text TxtName;
	public Text TxtPlayers;

	public void Init(ServerInfo info) {
		this.info = info;
		TxtName.text = info.name;
		TxtPlayers.text = info.playingPlayers + "/" + info.maxPlayers;
	}
}
