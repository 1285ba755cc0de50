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
/// Master server on 127.0.0.1: lists, creates and joins rooms (GTRS, CTRM, JTRM), answering in the
/// layout documented on the game's TCPRoomRequest. Each room has a TCP and a UDP port of its own.
/// </summary>
public class Server {
	readonly List<Room> rooms = new List<Room>();
	readonly HashSet<TcpClient> open = new HashSet<TcpClient>();
	TcpListener listener;
	volatile bool stopped;

	/// <summary>Binds 127.0.0.1:port (0 = any free) and returns the bound port.</summary>
	public int Start(int port = 0) {
		listener = Listen(port, Handle);
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	public void Stop() {
		stopped = true;
		listener?.Stop();
		lock (rooms) {
			foreach (Room r in rooms)
				r.Stop();
			rooms.Clear();
		}
		lock (open) {
			foreach (TcpClient c in open)
				c.Close();
			open.Clear();
		}
	}

	internal void Remove(Room room) {
		lock (rooms) rooms.Remove(room);
		room.Stop();
	}

	public Room[] Rooms {
		get { lock (rooms) return rooms.ToArray(); }
	}

	/// <summary>Accepts on a thread, each connection on a thread of its own, until Stop().</summary>
	internal TcpListener Listen(int port, Action<BinaryReader, BinaryWriter> handle) {
		TcpListener l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		new Thread(() => {
			while (!stopped) {
				TcpClient c;
				try { c = l.AcceptTcpClient(); } catch (Exception) { return; }
				lock (open) open.Add(c);
				new Thread(() => Serve(c, handle)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return l;
	}

	void Serve(TcpClient c, Action<BinaryReader, BinaryWriter> handle) {
		try {
			using NetworkStream ns = c.GetStream();
			BinaryReader br = new BinaryReader(ns);
			BinaryWriter bw = new BinaryWriter(ns);
			while (!stopped) {
				handle(br, bw); // One request, one reply; ends when the client closes.
				bw.Flush();
			}
		} catch (Exception) {
		} finally {
			lock (open) open.Remove(c);
			c.Close();
		}
	}

	internal static string ReadString(BinaryReader br) {
		StringBuilder sb = new StringBuilder();
		for (byte b = br.ReadByte(); b != 0; b = br.ReadByte())
			sb.Append((char)b);
		return sb.ToString();
	}

	void Handle(BinaryReader br, BinaryWriter bw) {
		string head = Encoding.ASCII.GetString(br.ReadBytes(4));
		br.ReadByte(); // length byte
		if (head == "GTRS") {
			string filter = ReadString(br);
			Room[] list = Rooms.Where(r => r.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)).Take(255).ToArray();
			bw.Write((byte)list.Length);
			foreach (Room r in list) {
				bw.Write(Encoding.ASCII.GetBytes(r.Name + "\0"));
				bw.Write((byte)r.Playing);
				bw.Write((byte)Room.MaxPlayers);
				bw.Write((byte)(r.Pass.Length > 0 ? 1 : 0));
			}
			return;
		}
		string name = ReadString(br), pass = ReadString(br);
		byte refusal;
		Room room;
		lock (rooms) {
			room = rooms.Find(r => r.Name == name);
			if (head == "CTRM") {
				refusal = (byte)(room != null ? 1 : 0); // name taken
				if (room == null)
					rooms.Add(room = new Room(this, name, pass));
			} else if (head == "JTRM")
				refusal = (byte)(room == null ? 1 : room.PassOk(pass) ? 0 : 2);
			else
				throw new InvalidDataException(head);
		}
		bw.Write(refusal);
		if (refusal == 0) {
			bw.Write((ushort)room.PortTCP);
			bw.Write((ushort)room.PortUDP);
		}
	}
}
