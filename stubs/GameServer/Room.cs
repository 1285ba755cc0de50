// Stand-in for the game's master server (the real one is another program); for local runs and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer;

/// <summary>
/// One room: its TCP port keeps the owner's map ("STMP" upload, GTMP download), its UDP port relays
/// play in the layout src/UDPGameConnection.cs reads and writes.
/// </summary>
public class Room {
	public const int MaxPlayers = 8; // one bit of pActive per slot
	const int Magic = 549653;
	const uint Closing = 4284039751;

	public readonly string Name, Pass;
	readonly Server server;
	public readonly int PortTCP, PortUDP;
	public volatile byte[] Map;
	readonly TcpListener listener;
	readonly UdpClient udp;
	volatile bool stopped;
	readonly Dictionary<IPEndPoint, Client> clients = new Dictionary<IPEndPoint, Client>();

	class Client {
		public int Slot, Taken, NextSeq = 1; // Taken: highest sequence applied from this client
		public float X, Y, Z;
		public List<(int Seq, byte[] Data)> Queue = new List<(int, byte[])>(); // its numbered run, until acked
	}

	public int Playing {
		get { lock (clients) return clients.Count; }
	}

	public bool PassOk(string pass) => Pass.Length == 0 || Pass == pass;

	internal Room(Server server, string name, string pass) {
		this.server = server;
		Name = name;
		Pass = pass;
		listener = server.Listen(0, HandleMap);
		PortTCP = ((IPEndPoint)listener.LocalEndpoint).Port;
		udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		PortUDP = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
		new Thread(Relay) { IsBackground = true }.Start();
	}

	internal void Stop() {
		stopped = true;
		listener.Stop();
		udp.Close();
	}

	void HandleMap(BinaryReader br, BinaryWriter bw) {
		string head = Encoding.ASCII.GetString(br.ReadBytes(4));
		if (head == "STMP") {
			int len = br.ReadInt32();
			byte[] map = br.ReadBytes(len);
			if (map.Length < len)
				throw new EndOfStreamException();
			Map = map;
			bw.Write((byte)0);
		} else if (head == "GTMP") {
			br.ReadBytes(4); // length byte, 3 zero bytes
			string pass = Server.ReadString(br);
			byte[] map = Map;
			if (!PassOk(pass))
				bw.Write((byte)2);
			else if (map == null)
				bw.Write((byte)3);
			else {
				bw.Write((byte)0);
				bw.Write(map.Length);
				bw.Write(map);
			}
		} else
			throw new InvalidDataException(head);
	}

	void Relay() {
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		while (!stopped) {
			try {
				IPEndPoint ep = null;
				byte[] data = udp.Receive(ref ep);
				int len = Handle(ep, data, ms, bw);
				if (len > 0)
					udp.Send(ms.GetBuffer(), len, ep);
			} catch (Exception) {
				// A malformed packet is dropped; Stop() closes the socket and ends the loop.
			}
		}
	}

	/// <summary>Applies one client packet and writes the reply into ms; returns its length (0: none).</summary>
	int Handle(IPEndPoint ep, byte[] data, MemoryStream ms, BinaryWriter bw) {
		lock (clients) {
			if (data.Length == 16 && Enumerable.Range(0, 4).All(i => BitConverter.ToUInt32(data, i * 4) == Closing)) {
				clients.Remove(ep); // frees the slot
				if (clients.Count == 0)
					server.Remove(this); // the room goes with its last player
				return 0;
			}
			BinaryReader br = new BinaryReader(new MemoryStream(data));
			if (br.ReadInt32() != Magic || br.ReadInt32() != data.Length)
				return 0;
			if (!clients.TryGetValue(ep, out Client c)) {
				int slot = Enumerable.Range(0, MaxPlayers).FirstOrDefault(i => clients.Values.All(o => o.Slot != i), -1);
				if (slot < 0)
					return 0; // room full
				clients[ep] = c = new Client { Slot = slot };
			}
			c.X = br.ReadSingle();
			c.Y = br.ReadSingle();
			c.Z = br.ReadSingle();
			int ack = br.ReadInt32();
			c.Queue.RemoveAll(u => u.Seq <= ack);
			int first = br.ReadInt32(), count = br.ReadInt32();
			for (int k = 0; k < count; k++) {
				int start = (int)br.BaseStream.Position;
				// BuildNew/BuildRem: byte type, 3 shorts, byte rotIndex; ObjectNew/ObjectRem: byte item, 7 floats
				int size = br.ReadByte() < 2 ? 8 : 29;
				if (br.ReadBytes(size).Length < size)
					throw new EndOfStreamException();
				if (first + k <= c.Taken)
					continue; // taken already
				c.Taken = first + k;
				byte[] update = data[start..(start + 1 + size)];
				foreach (Client o in clients.Values)
					if (o != c)
						o.Queue.Add((o.NextSeq++, update));
			}
			Client[] others = clients.Values.Where(o => o != c).OrderBy(o => o.Slot).ToArray();
			ms.Position = 0;
			bw.Write(Magic);
			bw.Write(0); // length, set below
			bw.Write(c.Taken);
			bw.Write((byte)others.Sum(o => 1 << o.Slot));
			foreach (Client o in others) {
				bw.Write(o.X);
				bw.Write(o.Y);
				bw.Write(o.Z);
			}
			bw.Write(0); // baseUpdateId
			int n = Math.Min(c.Queue.Count, 255);
			bw.Write((byte)n);
			if (n > 0)
				bw.Write(c.Queue[0].Seq);
			for (int i = 0; i < n; i++)
				bw.Write(c.Queue[i].Data);
			int len = (int)ms.Position;
			ms.Position = 4;
			bw.Write(len);
			return len;
		}
	}
}
