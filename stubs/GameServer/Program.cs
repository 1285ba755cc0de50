// Stand-in for the game's master server (the real one is another program); for local runs and tests.
using System;
using System.Threading;

namespace GameServer;

public static class Program {
	public static void Main(string[] args) {
		string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_MASTER_PORT");
		int port = int.TryParse(arg, out int p) ? p : 12345;
		Server server = new Server();
		Console.WriteLine("GameServer stand-in listening on 127.0.0.1:" + server.Start(port));
		Thread.Sleep(Timeout.Infinite);
	}
}
