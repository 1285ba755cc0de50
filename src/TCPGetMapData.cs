using System.IO;

/// <summary>
/// Downloads the room's map from its TCP port into ms (at position 0).
/// </summary>
public class TCPGetMapData : TCPRoomRequest {
	public MemoryStream ms;
	public bool bMapDataReady;
	string pass;

	public TCPGetMapData(string pass, int port) : base(port) {
		this.pass = pass;
	}

	protected override byte[] request() {
		return packet(PacketHelper.constructPacketGetMapData(pass));
	}

	protected override bool readReply(BinaryReader br) {
		if (br.ReadByte() != 0)
			return false;
		int len = br.ReadInt32();
		if (br.BaseStream.Length - br.BaseStream.Position < len)
			throw new EndOfStreamException();
		ms = new MemoryStream(br.ReadBytes(len));
		bMapDataReady = true;
		return true;
	}
}
