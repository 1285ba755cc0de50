/*
 * Keeps the spawned objects for remote players in a list; registerPlayer returns an existing entry
 * by index or spawns one from the manager's prefab, and freeAllNetPlayers destroys them all.
 */
using UnityEngine;
using System.Collections.Generic;

class NetworkedPlayersSystem {
	List<NetPlayer> players = new List<NetPlayer>();

	// Remote clients
	public void freeAllNetPlayers() {
		for (int i = 0; i < players.Count; i++ ) {
			GameObject.Destroy(players[i].gameObject);
			players[i] = null;
		}
		players.Clear ();
	}

	public NetPlayer registerPlayer(int i) {
		if (players.Count > i)
			return players[i];

		GameObject go = GameObject.Instantiate(NetworkManager.Singleton.pfb_netPlayer);
		go.active = true;
		NetPlayer np = go.GetComponent<NetPlayer> ();
		players.Add (np);
		return np;
	}

}
