/*
 * Master server address and port come from environment variables, falling back to local defaults
 * when unset or unparsable.
 */
using UnityEngine;

class NetworkSettings {
	public static string MASTER_IP = System.Environment.GetEnvironmentVariable("GAME_MASTER_IP") ?? "127.0.0.1";
	public static int MASTER_PORT = int.TryParse(System.Environment.GetEnvironmentVariable("GAME_MASTER_PORT"), out int p) ? p : 12345;
}
