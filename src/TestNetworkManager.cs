/*
 * Creates the UDP and TCP test clients in Start and pumps both every frame.
 */
using UnityEngine;

using System.Net.Sockets;

public class TestNetworkManager : MonoBehaviour {

	TestClientUDP udp;
	TestClientTCP tcp;


	void Start(){
		udp = new TestClientUDP ();
		udp.setupUDPClient ();

		tcp = new TestClientTCP ();
		tcp.setupTCPClient ();
	}

	void Update( ) {
		udp.sendPacket ();
		udp.receivePackets ();

		tcp.updateTCP ();
	}
}
