using System.IO;

/// <summary>
/// Uploads the owner's save to the room's TCP port; canLoadMap is set once the server has it.
/// </summary>
public class TCPSendMapToRoom : TCPRoomRequest {
	public bool canLoadMap;
	byte[] bytes;

	public TCPSendMapToRoom(int port, byte[] bytes) : base(port) {
		this.bytes = bytes;
	}

	protected override byte[] request() {
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		w.Write("STMP".ToCharArray());
		w.Write(bytes.Length);
		w.Write(bytes);
		return m.ToArray();
	}

	protected override bool readReply(BinaryReader br) {
		canLoadMap = br.ReadByte() == 0;
		return canLoadMap;
	}
}
