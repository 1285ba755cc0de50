using System.IO;

/// <summary>
/// Asks the master server for a new room; name and pass are set before the first updateTCP().
/// </summary>
public class TCPRequestCreateRoom : TCPRoomRequest {
	public string name;
	public string pass;
	public int roomPortTCP;
	public int roomPortUDP;

	public TCPRequestCreateRoom() : base(NetworkSettings.MASTER_PORT) {
	}

	protected override byte[] request() {
		return packet(PacketHelper.constructPacketCreateRoom(name, pass));
	}

	protected override bool readReply(BinaryReader br) {
		if (br.ReadByte() != 0) {
			notify("Room with this name already exists!");
			return false;
		}
		roomPortTCP = br.ReadUInt16();
		roomPortUDP = br.ReadUInt16();
		return true;
	}
}
