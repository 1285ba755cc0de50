/*
 * Drives the multiplayer menu: choosing a player name, listing rooms, joining one and creating a
 * new room. Two room requests, one listing rooms and one creating a room, are kept in fields and
 * polled every frame by Update. A null field means that request is idle. When a request finishes
 * or fails, its client is closed and its field cleared. Listing results rebuild the room rows. A
 * successful create records the room ports and starts uploading the chosen map, using the map name
 * saved by TryCreateRoom before the request was made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiplayer : MonoBehaviour
{
	public static UIMultiplayer Singleton;

	public GameObject MultiplayerWaitingWindow;

	public GameObject MultiplayerConnectionWindow;

	public InputField MultiplayerNameField;

	public GameObject ChangeNameWindow;

	public GameObject MultiplayerWindow;

	public Transform ServerListContent;

	public Object UIServerItem;

	public GameObject CreateRoomUI;

	public InputField MultiplayerRoomNameField;

	public InputField MultiplayerRoomPasswordField;

	public InputField passwordField;

	public GameObject PasswordWindow;

	public Dropdown CreateRoomMapList;

	/// <summary>
	/// Rows currently on screen; RefreshUIServerList destroys all of them before adding new ones.
	/// </summary>
	public List<ServerItem> UIServerList = new List<ServerItem>();

	/// <summary>
	/// Save names in the same order as the dropdown options that follow "New map", so dropdown
	/// value N maps to LocalMaps[N - 1].
	/// </summary>
	public List<string> LocalMaps = new List<string>();

	/// <summary>
	/// Non-null only while a room list request is in flight; Update polls it and clears it on Ready
	/// or Error.
	/// </summary>
	private TCPRequestGetRoomsList tcp_getRoomsList;

	private TCPRequestCreateRoom tcp_createRoom;

	/// <summary>
	/// Set by TryJoinToServer and read later by OnTryJoinWithPassword, so the password submit must
	/// follow a row click.
	/// </summary>
	private ServerItem lastClickedServerItem;

	/// <summary>
	/// An empty string here stands for the "New map" option.
	/// </summary>
	private string chosenMapName;

	private void Awake()
	{
		Singleton = this;
	}

	public void ShowMultiplayerUI()
	{
		MultiplayerWindow.SetActive(true);
		if (DataSystem.Multiplayer_GetName() == string.Empty)
		{
			ShowChangeNameWindow();
		}
	}

	public void TryJoinToServer(ServerItem serverInfo)
	{
		lastClickedServerItem = serverInfo;
		Debug.Log("TryJoinToServer " + serverInfo.info.name);
		// Only password rooms lead on to a network call, through the password window and
		// OnTryJoinWithPassword; other rooms just show the connection window here.
		if (serverInfo.info.isPassword)
		{
			PasswordWindow.SetActive(true);
		}
		else
		{
			MultiplayerConnectionWindow.SetActive(true);
		}
	}

	public void OnCancelPasswordWindow()
	{
		PasswordWindow.SetActive(false);
	}

	public void OnTryJoinWithPassword()
	{
		MultiplayerWaitingWindow.SetActive(true);
		NetworkManager.Singleton.tryToJoinRoom(lastClickedServerItem.info.name, passwordField.text);
	}

	public void OnPasswordResponse()
	{
		MultiplayerWaitingWindow.SetActive(false);
	}

	public void OnReceivedJoinResponse()
	{
		MultiplayerConnectionWindow.SetActive(false);
	}

	public void StartUploadingMapToServer(string mapName, string roomName, int port)
	{
		MultiplayerWaitingWindow.SetActive(true);
		NetworkManager.Singleton.startUploadingMap(mapName, roomName, port);
	}

	public void Update()
	{
		if (tcp_getRoomsList != null)
		{
			tcp_getRoomsList.updateTCP();
			if (tcp_getRoomsList.state == RoomRequestState.Ready)
			{
				RefreshUIServerList(tcp_getRoomsList.rooms);
				// The client is closed and the field nulled so RequestRefreshServerList and
				// TryCreateRoom accept new work.
				tcp_getRoomsList.closeTCPClient();
				tcp_getRoomsList = null;
			}
			else if (tcp_getRoomsList.state == RoomRequestState.Error)
			{
				// Passing null makes RefreshUIServerList clear the rows and show the networking
				// error.
				RefreshUIServerList(null);
				tcp_getRoomsList.closeTCPClient();
				tcp_getRoomsList = null;
			}
		}
		if (tcp_createRoom == null)
		{
			return;
		}
		tcp_createRoom.updateTCP();
		if (tcp_createRoom.state == RoomRequestState.Ready)
		{
			OnReceivedRequestAboutCreatingServer();
			// The room name and TCP port are copied out before the request is closed and dropped,
			// because the upload needs them afterwards.
			NetworkManager.RememberPorts(tcp_createRoom.roomPortTCP, tcp_createRoom.roomPortUDP);
			string name = tcp_createRoom.name;
			int roomPortTCP = tcp_createRoom.roomPortTCP;
			tcp_createRoom.closeTCPClient();
			tcp_createRoom = null;
			StartUploadingMapToServer(chosenMapName, name, roomPortTCP);
		}
		else if (tcp_createRoom.state == RoomRequestState.Error)
		{
			OnReceivedRequestAboutCreatingServer();
			tcp_createRoom.closeTCPClient();
			tcp_createRoom = null;
		}
	}

	public void RequestRefreshServerList()
	{
		// Only one refresh runs at a time; extra clicks while busy are logged and ignored.
		if (tcp_getRoomsList == null)
		{
			Debug.Log("RequestRefreshServerList - starting request");
			tcp_getRoomsList = new TCPRequestGetRoomsList();
		}
		else
		{
			Debug.Log("RequestRefreshServerList - already busy");
		}
	}

	public void RefreshUIServerList(ServerInfo[] servers)
	{
		foreach (ServerItem oldItem in UIServerList)
		{
			// Object.Destroy only takes effect at the end of the frame, so detaching first removes
			// the row from the list layout right away.
			oldItem.gameObject.transform.SetParent(null);
			Object.Destroy(oldItem.gameObject);
		}
		UIServerList.Clear();
		if (servers == null)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("Networking error. Check your web connection state or try again later.");
			return;
		}
		// An empty array still clears the list but shows a hint instead of the error.
		if (servers.Length == 0)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("There are no active games. You should create one yourself!");
		}
		for (int i = 0; i < servers.Length; i++)
		{
			ServerInfo roomInfo = servers[i];
			ServerItem item = ((GameObject)Object.Instantiate(UIServerItem)).GetComponent<ServerItem>();
			item.gameObject.SetActive(true);
			item.transform.SetParent(ServerListContent);
			// SetParent keeps the world transform by default, which can change the scale; it is
			// reset so rows keep prefab size.
			item.transform.localScale = Vector3.one;
			item.Init(roomInfo);
			UIServerList.Add(item);
		}
	}

	public void HideMultiplayerUI()
	{
		MultiplayerWindow.SetActive(false);
		MultiplayerWaitingWindow.SetActive(false);
		PasswordWindow.SetActive(false);
	}

	public void ShowChangeNameWindow()
	{
		ChangeNameWindow.SetActive(true);
		MultiplayerNameField.text = DataSystem.Multiplayer_GetName();
	}

	public void HideChangeNameWindow()
	{
		ChangeNameWindow.SetActive(false);
	}

	public void TryChangeMultiplayerName()
	{
		// Accepted names are 2 to 11 characters long: "Al" passes, while a 12-character name is
		// rejected.
		if (MultiplayerNameField.text.Length < 2)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("Your name is too short!");
		}
		else if (MultiplayerNameField.text.Length >= 12)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("Your name is too long!");
		}
		else
		{
			DataSystem.Multiplayer_SetName(MultiplayerNameField.text);
			UIGamePlayMain.Singleton.API_ShowNotification("Name has been changed!");
			HideChangeNameWindow();
		}
	}

	public void ShowCreateRoomUI()
	{
		MultiplayerRoomNameField.text = string.Empty;
		MultiplayerRoomPasswordField.text = string.Empty;
		CreateRoomUI.SetActive(true);
		CreateRoomMapList.ClearOptions();
		LocalMaps.Clear();
		List<string> list = new List<string>();
		// "New map" always takes index 0, which shifts every save name up by one in the dropdown.
		list.Add("New map");
		LocalMaps = DataSystem.getSavesList();
		foreach (string localMap in LocalMaps)
		{
			list.Add(localMap);
		}
		CreateRoomMapList.AddOptions(list);
	}

	public void CloseCreateRoomUI()
	{
		CreateRoomUI.SetActive(false);
	}

	public void TryCreateRoom()
	{
		// Room names must be 1 to 11 characters long; passwords may be empty but must be shorter
		// than 12.
		if (MultiplayerRoomNameField.text.Length < 1)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("Your room name is too short!");
			return;
		}
		if (MultiplayerRoomNameField.text.Length >= 12)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("Your room name is too long!");
			return;
		}
		if (MultiplayerRoomPasswordField.text.Length >= 12)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("Your room password is too long!");
			return;
		}
		// Creating a room is refused while a list refresh is still pending.
		if (tcp_getRoomsList != null)
		{
			UIGamePlayMain.Singleton.API_ShowNotification("First wait unti server list is refreshed!");
			return;
		}
		chosenMapName = string.Empty;
		// For example, dropdown value 0 keeps an empty name (new map), while value 2 picks
		// LocalMaps[1].
		if (CreateRoomMapList.value != 0)
		{
			chosenMapName = LocalMaps[CreateRoomMapList.value - 1];
		}
		tcp_createRoom = new TCPRequestCreateRoom();
		tcp_createRoom.name = MultiplayerRoomNameField.text;
		tcp_createRoom.pass = MultiplayerRoomPasswordField.text;
		MultiplayerWaitingWindow.SetActive(true);
	}

	/// <summary>
	/// Called on both success and error, so the create form and the waiting window always close.
	/// </summary>
	public void OnReceivedRequestAboutCreatingServer()
	{
		CloseCreateRoomUI();
		MultiplayerWaitingWindow.SetActive(false);
	}
}
