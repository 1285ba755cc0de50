/*
 * Asks the master server for all rooms and parses the count-prefixed reply into rooms, giving each
 * room the request's elapsed time as its ping.
 */
using System.IO;
using System.Text;

/// <summary>
/// Fetches the whole room list (empty filter) from the master server.
/// </summary>
public class TCPRequestGetRoomsList : TCPRoomRequest {
	public ServerInfo[] rooms;
	System.Diagnostics.Stopwatch watch;

	public TCPRequestGetRoomsList() : base(NetworkSettings.MASTER_PORT) {
	}

	protected override byte[] request() {
		// Started when request() runs after connecting, so the ping leaves out connect time.
		watch = System.Diagnostics.Stopwatch.StartNew();
		return packet(PacketHelper.constructPacketGetRooms(""));
	}

	protected override bool readReply(BinaryReader br) {
		rooms = new ServerInfo[br.ReadByte()];
		for (int i = 0; i < rooms.Length; i++) {
			ServerInfo r = new ServerInfo();
			StringBuilder sb = new StringBuilder();
			for (byte c = br.ReadByte(); c != 0; c = br.ReadByte())
				sb.Append((char)c);
			r.name = sb.ToString();
			r.playingPlayers = br.ReadByte();
			r.maxPlayers = br.ReadByte();
			r.isPassword = br.ReadByte() != 0;
			// readReply reruns from the start while the reply is partial, so this is the time at
			// the complete parse.
			r.ping = (int)watch.ElapsedMilliseconds;
			rooms[i] = r;
		}
		return true;
	}
}
