using System.IO;

/// <summary>
/// Asks the master server to join a room; name and pass are set before the first updateTCP(). When
/// done it lets UIMultiplayer close its waiting windows.
/// </summary>
public class TCPRequestJoinRoom : TCPRoomRequest {
	public string name;
	public string pass;
	public int roomPortTCP;
	public int roomPortUDP;

	public TCPRequestJoinRoom() : base(NetworkSettings.MASTER_PORT) {
	}

	protected override byte[] request() {
		return packet(PacketHelper.constructPacketJoinRoom(name, pass));
	}

	protected override bool readReply(BinaryReader br) {
		int code = br.ReadByte();
		if (code != 0) {
			notify(code == 2 ? "Wrong password!" : "This room does not exist!");
			return false;
		}
		roomPortTCP = br.ReadUInt16();
		roomPortUDP = br.ReadUInt16();
		return true;
	}

	protected override void onDone() {
		if (UIMultiplayer.Singleton != null) {
			UIMultiplayer.Singleton.OnPasswordResponse();
			UIMultiplayer.Singleton.OnReceivedJoinResponse();
		}
	}
}
