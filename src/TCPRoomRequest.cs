using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Shared pump of the room requests: a non-blocking TCP client to NetworkSettings.MASTER_IP, pumped
/// by updateTCP() every frame. Once connected it sends request(), gathers the reply and hands it to
/// readReply() until that reads it whole, then closes. A failed connect, or a close before a full
/// reply, ends in Error.
/// Replies (little-endian as BinaryWriter writes them; a refusal is one byte):
/// - GTRS: byte count, then per room: name (ASCII) 0, byte playing, byte max, byte hasPassword.
/// - CTRM, JTRM: byte 0, ushort room TCP port, ushort room UDP port; refusal 1 (create: name taken,
///   join: no such room) or 2 (wrong password).
/// On the room's TCP port:
/// - "STMP", int length, the map (the owner's upload): byte 0 once stored.
/// - GTMP: byte 0, int length, the map; refusal 2 (wrong password) or 3 (no map uploaded yet).
/// </summary>
public abstract class TCPRoomRequest {
	public RoomRequestState state = RoomRequestState.StateInProgress;

	Socket s;
	byte[] outData;
	int sent;
	byte[] buff = new byte[8192];
	MemoryStream reply = new MemoryStream();

	protected TCPRoomRequest(int port) {
		s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		s.Blocking = false;
		// A non-blocking Connect throws while still pending; Poll tells the outcome later.
		try {
			s.Connect(new IPEndPoint(IPAddress.Parse(NetworkSettings.MASTER_IP), port));
		} catch (Exception) {
		}
	}

	/// <summary>
	/// The bytes to send, built once connected (so fields set after construction count).
	/// </summary>
	protected abstract byte[] request();

	/// <summary>
	/// Reads the reply so far and returns whether it was accepted; running past its end means it is
	/// not complete yet.
	/// </summary>
	protected abstract bool readReply(BinaryReader br);

	protected virtual void onDone() {
	}

	/// <summary>
	/// Copies the packet PacketHelper just built in tmp, before another build overwrites it.
	/// </summary>
	protected static byte[] packet(int len) {
		byte[] b = new byte[len];
		Array.Copy(PacketHelper.tmp, b, len);
		return b;
	}

	protected static void notify(string msg) {
		if (UIGamePlayMain.Singleton != null)
			UIGamePlayMain.Singleton.API_ShowNotification(msg);
	}

	public void updateTCP() {
		if (state != RoomRequestState.StateInProgress)
			return;
		RoomRequestState st;
		try {
			st = pump();
		} catch (Exception e) {
			Debug.Log("TCP - error " + e.Message);
			st = RoomRequestState.Error;
		}
		if (st != RoomRequestState.StateInProgress) {
			state = st;
			closeTCPClient();
			onDone();
		}
	}

	RoomRequestState pump() {
		if (outData == null) {
			if (!s.Poll(0, SelectMode.SelectWrite))
				return RoomRequestState.StateInProgress; // Still connecting
			if (!s.Connected) {
				Debug.Log("TCP - connection failed");
				return RoomRequestState.Error;
			}
			outData = request();
		}
		if (sent < outData.Length) {
			SocketError err;
			int n = s.Send(outData, sent, outData.Length - sent, SocketFlags.None, out err);
			if (err != SocketError.Success && err != SocketError.WouldBlock)
				throw new SocketException((int)err);
			sent += n;
		}
		// Readable with nothing to read means the server closed before a full reply.
		if (s.Available == 0)
			return s.Poll(0, SelectMode.SelectRead) ? RoomRequestState.Error : RoomRequestState.StateInProgress;
		while (s.Available > 0)
			reply.Write(buff, 0, s.Receive(buff));
		reply.Position = 0;
		try {
			return readReply(new BinaryReader(reply)) ? RoomRequestState.Ready : RoomRequestState.Error;
		} catch (EndOfStreamException) {
			reply.Position = reply.Length;
			return RoomRequestState.StateInProgress;
		}
	}

	public void closeTCPClient() {
		if (s != null) {
			s.Close();
			s = null;
		}
	}
}
