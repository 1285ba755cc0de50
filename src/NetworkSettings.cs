using UnityEngine;

class NetworkSettings {
	/// <summary>
	/// The UDP game connection targets this address, together with the room port from the server.
	/// </summary>
	public static string MASTER_IP = "192.168.0.102";
	public static int MASTER_PORT = 12345;
}
