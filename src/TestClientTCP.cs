using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using System.Text;

/// <summary>
/// Non-blocking TCP test client; updateTCP has to be called every frame to finish the connect.
/// </summary>
class TestClientTCP {
	TestNetState st;
	private Socket s;
	
	public void setupTCPClient() {
		s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		s.Blocking = false;
		st = TestNetState.Connecting;
		// A non-blocking Connect throws while the connection is still pending, so the exception is
		// ignored and the result is checked later by Poll.
		try {
			s.Connect( new IPEndPoint( IPAddress.Parse("127.0.0.1"), 12345));
		} catch( Exception ) {
		}
	}
	
	
	// Data to send
	byte[] buff = new byte[8192];
	
	public void receivePackets() {
		if (s.Available > 0) {
			int len = s.Receive(buff);
			string str = Encoding.ASCII.GetString (buff, 0, len);
			Debug.Log ("Received " + str);
		}
	}

	public void updateTCP() {
		if (st == TestNetState.Ready) {
			receivePackets();
		} else if (st == TestNetState.Connecting) {
			// Poll waits up to one second (the value is in microseconds); writable or in error means
			// the connect attempt is over, and Connected tells success from failure.
			bool done = s.Poll (1000000, SelectMode.SelectWrite) || s.Poll (0, SelectMode.SelectError);
			if (done) {
				if (s.Connected) {
					Debug.Log ("TCP - CONNECTED ");
					st = TestNetState.Ready;

					// This local buffer hides the 8192-byte receive field.
					byte[] buff = Encoding.UTF8.GetBytes ("Hello this is TCP request test");
					s.Send (buff);

				} else {
					Debug.Log ("TCP - failed ");
					// Socket error
					st = TestNetState.ConnectionFailed;
					s.Close ();
				}
			} else {
				Debug.Log ("TCP - NOT ready ");
			}
		}
	}	
}
