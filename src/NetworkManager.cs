/*
 * Drives the client side of a networked room from Update. Each frame it pumps the UDP game
 * connection if one exists, then polls whichever TCP request is pending. A join request that ends
 * Ready records the room ports and starts a map download. A finished download or upload loads the
 * map, sets guest or owner mode and opens the UDP connection. Each TCP request is dropped once it
 * leaves StateInProgress, whatever the outcome, and local player actions are sent over UDP only
 * after a mode has been set.
 */
using UnityEngine;
using System.IO;

public class NetworkManager : MonoBehaviour {

	/// <summary>
	/// Stays None until a map upload or download completes; the onLocalPlayer methods send nothing
	/// while it is None.
	/// </summary>
	NetworkMode mode = NetworkMode.None;

	// Depends on the mode:
	// - tcp_send if we are owner
	// - tcp_join if we are guest
	TCPSendMapToRoom 	tcp_send;
	TCPRequestJoinRoom 	tcp_join; // If we are guest

	TCPGetMapData tcp_getMap;
	/// <summary>
	/// Save name chosen in startUploadingMap; it is loaded locally only once the upload request
	/// succeeds.
	/// </summary>
	string mapToLoad;

	// UDP Communication
	UDPGameConnection udpGame;

	public GameObject pfb_netPlayer;

	/// <summary>
	/// Assigned in Start; isAutoSaveEnabled treats null as having no network session.
	/// </summary>
	public static NetworkManager Singleton;
	/// <summary>
	/// Both stay -1 until RememberPorts is called; startNetworkedGame reads portUDP for the UDP
	/// endpoint.
	/// </summary>
	public static int portTCP = -1;
	public static int portUDP = -1;


	public static void RememberPorts(int tcp, int udp) {
		portTCP = tcp;
		portUDP = udp;
	}

	void Start(){
		Singleton = this;
	}


	// Reset UDP but keeps the ports we got from the server
	public void startNetworkedGame() {
		// Any earlier connection is shut down first, so only one UDP session is live at a time.
		if (udpGame != null) {
			udpGame.shutdownGame();
		}
		udpGame = new UDPGameConnection (NetworkSettings.MASTER_IP, portUDP);
		udpGame.setupUDPClient ();
	}

	void Update( ) {
		// All modes use UDP when established
		if (udpGame != null) {
			// Incoming packets are read before this frame's outgoing one is sent.
			udpGame.receivePackets ();
			udpGame.sendPacket ();
		}

		// When we joined a room ...
		if (tcp_join != null) {
			tcp_join.updateTCP();
			// 1. Check if we are connected to server
			if (tcp_join.state != RoomRequestState.StateInProgress) {
				if (tcp_join.state == RoomRequestState.Ready) {
					RememberPorts (tcp_join.roomPortTCP, tcp_join.roomPortUDP);
					startDownloadingMap(tcp_join.name, tcp_join.pass, tcp_join.roomPortTCP);
				}
				// Cleared so a finished request is not polled again on later frames.
				tcp_join = null;
			}
		} // tcp_join


		// When we sent map to a room ...
		if (tcp_send != null) {
			tcp_send.updateTCP();
			if (tcp_send.state != RoomRequestState.StateInProgress) {
				if (tcp_send.state == RoomRequestState.Ready) {
					// A Ready reply alone is not enough; the map is loaded and owner mode entered
					// only when the request also reports canLoadMap.
					if (tcp_send.canLoadMap) {
						UIGamePlayMain.Singleton.API_LoadMapNice(mapToLoad);
						mode = NetworkMode.RoomOwner;

						Debug.Log("OWNER MODE - starting the networked game mode!");
						startNetworkedGame();
					}

				}
				tcp_send = null;
			}
		}

	    // When we joined a room (as guest) ...
	        if (tcp_getMap != null) {
	            tcp_getMap.updateTCP();
	            if (tcp_getMap.state != RoomRequestState.StateInProgress) {
	                if (tcp_getMap.state == RoomRequestState.Ready) {
	                    // Guest mode starts only once the map bytes have arrived, and
	                    // tcp_getMap.ms goes to the same loader the owner calls with a save name.
	                    if (tcp_getMap.bMapDataReady) {
		                      	UIGamePlayMain.Singleton.API_LoadMapNice(tcp_getMap.ms);
		                      	mode = NetworkMode.RoomGuest;
						  	    Debug.Log("GUEST MODE - starting the networked game mode!");
		                      	startNetworkedGame();
	                    }
	                }

	                tcp_getMap = null;
	            }
	        }
	}

	/// <summary>
	/// Guests do not autosave; with no manager, offline or as owner, autosave stays on.
	/// </summary>
	public static bool isAutoSaveEnabled() {
		if (Singleton == null)
			return true;

		if (Singleton.mode == NetworkMode.RoomGuest) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Only queues the request; Update does the TCP work on later frames.
	/// </summary>
	public void tryToJoinRoom(string roomName, string pass) {
		tcp_join = new TCPRequestJoinRoom ();
		tcp_join.name = roomName;
		tcp_join.pass = pass;
	}
	
	public void startUploadingMap(string saveName, string roomName, int port) {

		mapToLoad = saveName;

		byte[] arr = null;

		// An empty save name means a fresh map named after the room, with a numeric suffix when
		// taken: if Raft.sav and Raft0.sav exist, the map becomes Raft1.
		if (saveName.Length == 0) {
			string newMapName = roomName;

			if (DataSystem.exists (newMapName + ".sav")) {
				int index = 0;
				while (DataSystem.exists (roomName + index + ".sav")) {
					Debug.Log("Map with index " + index + "is busy, trying another one");
					index++;
				}
				newMapName = roomName + index;
			}

			Debug.Log("Going to create map " + newMapName);
			UIGamePlayMain.Singleton.API_ShowNotification("Starting multiplayer game on new map '" + newMapName + "'");
			mapToLoad = newMapName;
			// Need to be aware of the fact that we load map data locally and after start the network
			MapSystem.API_CreateMap (mapToLoad);
		}
		{
			// The save file is read whole into memory and its bytes become the upload payload;
			// FileMode.Open throws if the file is absent.
			string full = Path.Combine (Application.persistentDataPath, mapToLoad + ".sav");
			Debug.Log ("startUploadingMap: full path is " + full);
			using (FileStream fs = new FileStream (full, FileMode.Open)) {
				arr = new byte[fs.Length];
				fs.Read (arr, 0, (int)fs.Length);
				fs.Close ();
			}
		}
		// Only builds the request; Update polls it and loads the map once the server accepts it.
		tcp_send = new TCPSendMapToRoom (port, arr);
	}


	 /// <summary>
	 /// roomName is not used here; only the password and the room TCP port go into the request.
	 /// </summary>
	 public void startDownloadingMap(string roomName, string password, int port) {
	        tcp_getMap = new TCPGetMapData(password, port);
	 }

	/// <summary>
	/// All four forwarders share one guard: nothing is sent offline, and a missing UDP connection
	/// is logged and skipped.
	/// </summary>
	public void onLocalPlayerDestroyedObject(ItemType it, Vector3 pos) {
		if (mode == NetworkMode.None)
			return;
		
		if (udpGame == null) {
			Debug.Log("onLocalPlayerDestroyedObject: udp connection does not exist!");
			return;
		}
		udpGame.onLocalPlayerDestroyedObject (it, pos);
	}
	
	public void onLocalPlayerDestroyedBuildable(Buildable b) {

		if (mode == NetworkMode.None)
			return;

		if (udpGame == null) {
			Debug.Log("onLocalPlayerDestroyedBuildable: udp connection does not exist!");
			return;
		}

		udpGame.onLocalPlayerDestroyedBuildable(b.type, b.gridX, b.gridY, b.gridZ, b.rotIndex);
	}
	

	public void onLocalPlayerBuild(BuildableType type, int x, int y, int z, int rotIndex) {
		
		if (mode == NetworkMode.None)
			return;

		
		if (udpGame == null) {
			Debug.Log("onLocalPlayerBuild: udp connection does not exist!");
			return;
		}
		udpGame.onLocalPlayerBuild (type, x, y, z, rotIndex);
	}
	
	public void onLocalPlayerPlacedItem(ItemType it, Vector3 position, Quaternion q) {
		
		if (mode == NetworkMode.None)
			return;

		
		if (udpGame == null) {
			Debug.Log("onLocalPlayerPlacedItem: udp connection does not exist!");
			return;
		}
		udpGame.onLocalPlayerPlacedItem (it, position, q);
	}

	/// <summary>
	/// Shuts the UDP session down so it does not outlive the application.
	/// </summary>
	void OnApplicationQuit() {
		Debug.Log("NetworkManager: Quitting");
		if (udpGame != null) {
			udpGame.shutdownGame();
		}
	}
}
