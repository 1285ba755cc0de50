/*
 * Test client that sends the text "test" over UDP to a fixed local endpoint every half second and
 * logs any received datagram as ASCII; setupUDPClient must run before the other methods.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using System.Text;

class TestClientUDP {
	string IP;
	public int port;

	float timeUntilNextPacket = 0;
	const float packetDelay = 0.5f;
	
	IPEndPoint remoteEndPoint;
	UdpClient client;
	

	public TestClientUDP() {
		IP = "127.0.0.1";
		port = 1050;
	}

	public void setupUDPClient() {
		remoteEndPoint = new IPEndPoint(IPAddress.Parse(IP), port);
		client = new UdpClient();
	}
	
	public void receivePackets() {
		if (client.Available > 0) {
			try {
				IPEndPoint from = null;
				byte[] bytes = client.Receive (ref from);
				
				string str = Encoding.ASCII.GetString (bytes);
				Debug.Log ("Received " + str);
			} catch (Exception) {
				
			}
		}
	}
	
	public void sendPacket() {
		// Counts down by frame time; the first call sends at once because the timer starts at 0.
		timeUntilNextPacket -= Time.deltaTime;
		if (timeUntilNextPacket > 0)
			return;
		
		byte[] sendBytes = Encoding.UTF8.GetBytes ("test");
		client.Send (sendBytes, sendBytes.Length, remoteEndPoint);
		
		timeUntilNextPacket = packetDelay;
	}

}
