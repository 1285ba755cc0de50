/*
 * Runs the game against a GameServer.Server on a loopback port and checks room creation, joining,
 * map transfer, play sync and refusals. StartServer points NetworkSettings at the server. Until
 * and RealSeconds advance frames while they poll, because the server answers on its own threads.
 * The other side of each exchange is built by hand: Pump drives a TCP room request to its end,
 * while Packet, BuildNew and Parse write and read the UDP game layout byte by byte. Each test
 * stops its server in a finally block, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The game against the game server stand-in on 127.0.0.1. Only one game runs per process, so the
/// other player is a raw client: the game's own TCP requests pumped by hand and a plain UdpClient.
/// </summary>
public class MultiplayerTests
{
	/// <summary>
	/// First int32 of every UDP packet and reply; Parse asserts it.
	/// </summary>
	const int Magic = 549653;

	static UIMultiplayer UI => UIMultiplayer.Singleton;

	[Fact]
	public void OwnerMakesARoomOnANewMapAndPlaysWithAGuest ()
	{
		Server server = StartServer ();
		try {
			Game.Start ();
			NetworkManager.Singleton.pfb_netPlayer.tag = "NetPlayer"; // to find the other players
			UI.ShowMultiplayerUI ();
			Assert.True (UI.ChangeNameWindow.activeSelf);
			UI.MultiplayerNameField.text = "Ann";
			UI.TryChangeMultiplayerName ();
			Assert.Equal ("Name has been changed!", Game.Notification);
			Assert.Equal ("Ann", DataSystem.Multiplayer_GetName ());

			UI.ShowCreateRoomUI ();
			UI.MultiplayerRoomNameField.text = "Bay";
			UI.MultiplayerRoomPasswordField.text = "pw";
			UI.TryCreateRoom ();
			Room room = null;
			// The owner's UDP packets reach the room once its map is uploaded and loaded
			Until (() => (room = server.Rooms.FirstOrDefault ()) != null && room.Playing == 1);
			Assert.Equal ("Bay", MapSystem.curMapID);
			Assert.True (MapSystem.bMapReady);
			Assert.False (Game.UI.MapLoadingScreen.activeSelf);
			// The room's map is the owner's save file, byte for byte.
			Assert.Equal (File.ReadAllBytes (Path.Combine (Game.DataDir, "Bay.sav")), room.Map);

			// The guest joins and downloads the map
			TCPRequestJoinRoom join = Pump (new TCPRequestJoinRoom { name = "Bay", pass = "pw" });
			Assert.Equal (RoomRequestState.Ready, join.state);
			TCPGetMapData map = Pump (new TCPGetMapData ("pw", join.roomPortTCP));
			Assert.True (map.bMapDataReady);
			// The download must return exactly the bytes held by the room.
			Assert.Equal (room.Map, map.ms.ToArray ());

			// Both play: once the guest is in, the owner builds, places and destroys, the guest a wall and places a
			// chest, and each sees the other
			using UdpClient guest = new UdpClient ();
			guest.Connect (IPAddress.Loopback, join.roomPortUDP);
			// The guest's reported position, which the owner must show as a net player within
			// 0.01.
			Vector3 guestPos = new Vector3 (4.5f, 1, 3);
			byte[] wall = BuildNew (BuildableType.Wall, 2, 0, 1, 1);
			// The chest change is 30 bytes: a type byte, an item byte and seven floats, whose
			// first three (3, 1, 3) are where Chests looks for it.
			byte[] chest = Bytes (w => {
				w.Write ((byte)UpdateType.ObjectNew);
				w.Write ((byte)ItemType.Chest);
				foreach (float f in new[] { 3, 1, 3, 0, 0, 0, 1 })
					w.Write (f);
			});
			Reply last = null;
			Dictionary<int, byte[]> got = new Dictionary<int, byte[]> ();
			// Sends one packet per call, then drains every reply waiting. ack is the highest
			// sequence received from the server so far, or 0 before any. Until a reply
			// acknowledges at least 1, the wall and chest are resent as sequences 1 and 2; after
			// that an empty packet with first sequence 2 is sent. Returns true once the owner's
			// world holds the guest's wall and chest and shows the guest.
			bool Exchange ()
			{
				int ack = got.Count == 0 ? 0 : got.Keys.Max ();
				bool taken = last != null && last.Ack >= 1;
				guest.Send (Packet (guestPos, ack, taken ? 2 : 1, taken ? new byte[0][] : new[] { wall, chest }));
				while (guest.Available > 0) {
					IPEndPoint from = null;
					last = Parse (guest.Receive (ref from));
					foreach (var u in last.Updates)
						got [u.Seq] = u.Data;
				}
				return got.Count > 0 && Walls (2, 0, 1) == 1 && Chests () == 1 && NetPlayerAt (guestPos);
			}
			// Exchanges go on until the server counts both players in the room.
			Until (() => { Exchange (); return room.Playing == 2; });
			// a wall in front with the hammer, a table there, then the axe on both
			foreach (ItemType t in new[] { ItemType.Hammer, ItemType.Table, ItemType.Axe })
				InventorySystem.Singleton.addItem (t, 1);
			Game.Hold (ItemType.Hammer);
			Game.UI.Clicked_SetBuildingElement ();
			Game.Use ();
			Game.Hold (ItemType.Table);
			Game.Use ();
			Game.Hold (ItemType.Axe);
			Game.Use ();
			Game.Use ();
			// The owner's four changes reach the guest as sequences 1 to 4: the hammer's wall, the
			// table, the table's removal and the wall's removal.
			Until (() => Exchange () && got.Count == 4);
			// Half a second more of exchange lets any extra or repeated change show up in the
			// count.
			RealSeconds (0.5f, () => Exchange ());

			Assert.Equal (4, got.Count);
			// Sequence 1 is exactly the 9-byte layout of a wall at grid 0, 0, 1 with rotation 0.
			Assert.Equal (BuildNew (BuildableType.Wall, 0, 0, 1, 0), got [1]);
			Assert.Equal (new byte[] { (byte)UpdateType.ObjectNew, (byte)ItemType.Table }, got [2] [..2]);
			Assert.Equal (new byte[] { (byte)UpdateType.ObjectRem, (byte)ItemType.Table }, got [3] [..2]);
			Assert.Equal ((byte)UpdateType.BuildRem, got [4] [0]);
			// The guest's wall and chest each exist once, though they were resent until
			// acknowledged.
			Assert.Equal (1, Walls (2, 0, 1));
			Assert.Equal (1, Chests ());
			// The active bitmask holds one player, the owner, whose reported position is within
			// 0.5 of the owner's body.
			Assert.Equal (1, last.Active);
			Assert.True (Vector3.Distance (PlayerMovement.Singleton.transform.position, last.Positions [0]) < 0.5f);

			// Quitting closes the owner's session: the guest no longer sees it
			Host.Quit ();
			// After the quit Until runs no more frames, so only the guest keeps exchanging until
			// the server reports no active other player.
			Until (() => { Exchange (); return last.Active == 0; });
			// The guest still counts as playing.
			Assert.Equal (1, room.Playing);
		} finally {
			server.Stop ();
		}
	}

	[Fact]
	public void GuestJoinsAListedRoomAndPlaysItsMapWithoutSaving ()
	{
		Server server = StartServer ();
		try {
			Game.Start ();
			Game.CreateMap ("Cove");
			BuildSystem.Singleton.spawnOnGrid (BuildableType.Wall, 2, 0, 1, 1, false);
			// Saved after the wall is placed, so the uploaded bytes hold it.
			MapSystem.API_SaveCurrentMapProgress ();
			byte[] save = File.ReadAllBytes (Path.Combine (Game.DataDir, "Cove.sav"));

			// A raw owner makes the room and uploads the save
			TCPRequestCreateRoom create = Pump (new TCPRequestCreateRoom { name = "Cove", pass = "pw" });
			Assert.Equal (RoomRequestState.Ready, create.state);
			Assert.True (Pump (new TCPSendMapToRoom (create.roomPortTCP, save)).canLoadMap);

			Game.Restart ();
			// After the restart no map is loaded, so the build list stays empty until the join.
			Assert.Empty (BuildSystem.Singleton.build);
			UI.ShowMultiplayerUI ();
			UI.RequestRefreshServerList ();
			Until (() => UI.UIServerList.Count > 0);
			ServerItem item = Assert.Single (UI.UIServerList);
			Assert.Equal ("Cove", item.TxtName.text);
			// Listed before anyone joins: 0 of 8 players.
			Assert.Equal ("0/8", item.TxtPlayers.text);
			UI.TryJoinToServer (item);
			Assert.True (UI.PasswordWindow.activeSelf);
			UI.passwordField.text = "pw";
			UI.OnTryJoinWithPassword ();
			Room room = server.Rooms.Single ();
			Until (() => MapSystem.bMapReady && room.Playing == 1);

			// Nine start-raft pieces plus the uploaded wall make 10.
			Assert.Equal (10, BuildSystem.Singleton.build.Count);
			Assert.Equal (1, Walls (2, 0, 1));
			Assert.False (UI.MultiplayerWindow.activeSelf);
			Assert.False (UI.MultiplayerWaitingWindow.activeSelf);

			// A guest writes no save, neither on request nor when quitting
			string[] files = Directory.GetFiles (Game.DataDir);
			MapSystem.API_SaveCurrentMapProgress ();
			Host.Quit ();
			Assert.Equal (files, Directory.GetFiles (Game.DataDir));
			Assert.Equal (save, File.ReadAllBytes (Path.Combine (Game.DataDir, "Cove.sav")));
			// the room goes with its last player
			Until (() => server.Rooms.Length == 0);
		} finally {
			server.Stop ();
		}
	}

	[Fact]
	public void MistakesAndRefusalsGiveTheirNotifications ()
	{
		Server server = StartServer ();
		try {
			Game.Start ();
			UI.ShowMultiplayerUI ();
			// Names of one letter and of twelve letters are refused, leaving the stored name empty
			// and the name window open.
			Assert.Equal ("Your name is too short!", ChangeName ("A"));
			Assert.Equal ("Your name is too long!", ChangeName ("TwelveLetter"));
			Assert.Equal ("", DataSystem.Multiplayer_GetName ());
			Assert.True (UI.ChangeNameWindow.activeSelf);

			// These three are refused in the client, so no room reaches the server.
			Assert.Equal ("Your room name is too short!", CreateRoom ("", ""));
			Assert.Equal ("Your room name is too long!", CreateRoom ("TwelveLetter", ""));
			Assert.Equal ("Your room password is too long!", CreateRoom ("Bay", "TwelveLetter"));
			Assert.Empty (server.Rooms);

			// A raw client takes the name Bay first, so the UI's own attempt is refused by the
			// server.
			Assert.Equal (RoomRequestState.Ready, Pump (new TCPRequestCreateRoom { name = "Bay", pass = "pw" }).state);
			CreateRoom ("Bay", "");
			Until (() => Game.Notification == "Room with this name already exists!");
			Assert.Single (server.Rooms);
			Assert.False (UI.CreateRoomUI.activeSelf);
			Assert.False (UI.MultiplayerWaitingWindow.activeSelf);

			UI.RequestRefreshServerList ();
			Until (() => UI.UIServerList.Count > 0);
			UI.TryJoinToServer (UI.UIServerList [0]);
			UI.passwordField.text = "nope";
			UI.OnTryJoinWithPassword ();
			Until (() => Game.Notification == "Wrong password!");
			// Ten more frames pass, and still no map is ready and the room counts no player.
			Game.Frames (10);
			Assert.False (MapSystem.bMapReady);
			Assert.False (UI.MultiplayerWaitingWindow.activeSelf);
			Assert.Equal (0, server.Rooms [0].Playing);
		} finally {
			server.Stop ();
		}
	}

	[Fact]
	public void NetworkTestHarnessTalksToLocalListeners ()
	{
		Game.Start ();
		Host.Reset ();
		GameScene.LoadNetworkTest ();
		// Listens on fixed loopback ports, with ReuseAddress set so the TCP port can be bound
		// again soon after it is closed.
		TcpListener tcp = new TcpListener (IPAddress.Loopback, 12345);
		tcp.Server.SetSocketOption (SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		tcp.Start ();
		UdpClient udp = new UdpClient (new IPEndPoint (IPAddress.Loopback, 1050));
		TcpClient peer = null;
		string tcpGot = null, udpGot = null;
		// Console output is captured so the harness's log lines can be checked.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter ();
		Console.SetOut (log);
		try {
			// Each pass accepts the one TCP connection, answers whatever it has sent with "tcp
			// pong" and answers each UDP datagram with the 8-byte "udp pong", until both replies
			// appear in the log.
			Until (() => {
				if (peer == null && tcp.Pending ())
					peer = tcp.AcceptTcpClient ();
				if (peer != null && peer.Available > 0) {
					byte[] b = new byte[peer.Available];
					tcpGot = Encoding.ASCII.GetString (b, 0, peer.GetStream ().Read (b));
					peer.GetStream ().Write (Encoding.ASCII.GetBytes ("tcp pong"));
				}
				if (udp.Available > 0) {
					IPEndPoint from = null;
					udpGot = Encoding.ASCII.GetString (udp.Receive (ref from));
					udp.Send (Encoding.ASCII.GetBytes ("udp pong"), 8, from);
				}
				string s = log.ToString ();
				return s.Contains ("Received tcp pong") && s.Contains ("Received udp pong");
			});
		} finally {
			// The console is restored and every socket closed, even after a timeout.
			Console.SetOut (console);
			peer?.Close ();
			tcp.Stop ();
			udp.Close ();
		}
		Assert.Contains ("TCP - CONNECTED", log.ToString ());
		Assert.Equal ("Hello this is TCP request test", tcpGot);
		Assert.Equal ("test", udpGot);
	}

	static Server StartServer ()
	{
		Server s = new Server ();
		// Start is given 0 and returns the port, and the game's master address is pointed at that
		// port.
		int port = s.Start (0);
		NetworkSettings.MASTER_IP = "127.0.0.1";
		NetworkSettings.MASTER_PORT = port;
		return s;
	}

	// Frames (none once the game has quit) until the condition holds, for at most 5 s of wall clock,
	// since the server runs on threads
	static void Until (Func<bool> done, [CallerArgumentExpression ("done")] string what = null)
	{
		// Wall-clock time, not game time, bounds the wait at 5 s, with a poll every 5 ms; on a
		// timeout the failure names the condition through its caller argument text.
		Stopwatch w = Stopwatch.StartNew ();
		while (w.Elapsed.TotalSeconds < 5) {
			// Once a quit is requested no more frames run, but the condition is still polled.
			if (!Host.QuitRequested)
				Game.Frames (1);
			if (done ())
				return;
			Thread.Sleep (5);
		}
		Assert.Fail ("timed out waiting for " + what);
	}

	static void RealSeconds (float s, Action each)
	{
		// Runs a frame and then the callback every 5 ms until s seconds of wall-clock time have
		// passed.
		Stopwatch w = Stopwatch.StartNew ();
		while (w.Elapsed.TotalSeconds < s) {
			Game.Frames (1);
			each ();
			Thread.Sleep (5);
		}
	}

	static T Pump<T> (T r) where T : TCPRoomRequest
	{
		// Calls updateTCP every 5 ms while the request is in progress, for at most 5 s. The
		// request comes back whatever its final state, so callers assert that state.
		Stopwatch w = Stopwatch.StartNew ();
		while (r.state == RoomRequestState.StateInProgress && w.Elapsed.TotalSeconds < 5) {
			r.updateTCP ();
			Thread.Sleep (5);
		}
		return r;
	}

	static string ChangeName (string name)
	{
		UI.MultiplayerNameField.text = name;
		UI.TryChangeMultiplayerName ();
		// Returns the notification the attempt left.
		return Game.Notification;
	}

	static string CreateRoom (string name, string pass)
	{
		UI.ShowCreateRoomUI ();
		UI.MultiplayerRoomNameField.text = name;
		UI.MultiplayerRoomPasswordField.text = pass;
		UI.TryCreateRoom ();
		return Game.Notification;
	}

	static int Walls (int x, int y, int z) =>
		BuildSystem.Singleton.build.Count (b => b.type == BuildableType.Wall && b.gridX == x && b.gridY == y && b.gridZ == z);

	/// <summary>
	/// Counts chests within 0.001 of 3, 1, 3, the spot given in the guest's chest packet.
	/// </summary>
	static int Chests () =>
		PlayerSystem.Singleton.createdObjects.Count (o => o.GetComponent<Chest> () != null && Vector3.Distance (o.transform.position, new Vector3 (3, 1, 3)) < 0.001f);

	static bool NetPlayerAt (Vector3 p) =>
		GameObject.FindGameObjectsWithTag ("NetPlayer").Any (g => Vector3.Distance (g.transform.position, p) < 0.01f);

	static byte[] Bytes (Action<BinaryWriter> write)
	{
		MemoryStream ms = new MemoryStream ();
		write (new BinaryWriter (ms));
		return ms.ToArray ();
	}

	// UDPGameConnection's layout of one change
	static byte[] BuildNew (BuildableType t, short x, short y, short z, byte rot) => Bytes (w => {
		// 1 + 1 + 2 + 2 + 2 + 1 = 9 bytes: update type, buildable type, three int16 grid
		// coordinates and a rotation byte.
		w.Write ((byte)UpdateType.BuildNew);
		w.Write ((byte)t);
		w.Write (x);
		w.Write (y);
		w.Write (z);
		w.Write (rot);
	});

	// A player's packet: magic, length, position, ack, first sequence, count, changes
	static byte[] Packet (Vector3 pos, int ack, int first, byte[][] updates) => Bytes (w => {
		// The header is 4 + 4 + 12 + 4 + 4 + 4 = 32 bytes before the changes, so the wall and the
		// chest make 32 + 9 + 30 = 71.
		w.Write (Magic);
		w.Write (0);
		w.Write (pos.x);
		w.Write (pos.y);
		w.Write (pos.z);
		w.Write (ack);
		w.Write (first);
		w.Write (updates.Length);
		foreach (byte[] u in updates)
			w.Write (u);
		// The length is only known once the changes are written, so 0 is written first and then
		// overwritten at offset 4 with the total, such as 71.
		w.Seek (4, SeekOrigin.Begin);
		w.Write ((int)w.BaseStream.Length);
	});

	class Reply
	{
		/// <summary>
		/// Ack is the highest guest sequence the server has acknowledged; Active is the bitmask of
		/// other players whose positions follow.
		/// </summary>
		public int Ack, Active;
		public List<Vector3> Positions = new List<Vector3> ();
		/// <summary>
		/// Each change from the server, paired with its sequence number.
		/// </summary>
		public List<(int Seq, byte[] Data)> Updates = new List<(int, byte[])> ();
	}

	// The server's reply: magic, length, ack, pActive, positions, base id, count, first sequence, changes
	static Reply Parse (byte[] data)
	{
		BinaryReader br = new BinaryReader (new MemoryStream (data));
		// The magic and the total length must both match.
		Assert.Equal (Magic, br.ReadInt32 ());
		Assert.Equal (data.Length, br.ReadInt32 ());
		Reply r = new Reply { Ack = br.ReadInt32 (), Active = br.ReadByte () };
		// Active is a bitmask over eight slots, and each set bit is followed by three floats, so a
		// mask of 0b101 reads two positions.
		for (int j = 0; j < 8; j++)
			if ((r.Active >> j & 1) != 0)
				r.Positions.Add (new Vector3 (br.ReadSingle (), br.ReadSingle (), br.ReadSingle ()));
		// An int32 is read here and not used.
		br.ReadInt32 ();
		int n = br.ReadByte ();
		// A first sequence is present only when the count is above 0, and the changes are numbered
		// on from it.
		int seq = n > 0 ? br.ReadInt32 () : 0;
		for (int k = 0; k < n; k++) {
			// Peeks at the type byte without moving the stream, then reads the whole change: a
			// type below 2 takes 9 bytes, the others 30, matching BuildNew's 9 and the chest's 30.
			byte type = data [br.BaseStream.Position];
			r.Updates.Add ((seq + k, br.ReadBytes (type < 2 ? 9 : 30)));
		}
		return r;
	}
}
