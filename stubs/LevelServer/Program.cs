// Start of the level server stand-in: dotnet run -- [--port N] [--latest-version N] [--notice TEXT]
using System;
using System.Threading;

namespace LevelServer {
	public static class Program {
		public static void Main(string[] args) {
			int port = 8085, latestVersion = 14;
			string notice = null;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--latest-version") latestVersion = int.Parse(args[i + 1]);
				else if (args[i] == "--notice") notice = args[i + 1];
			}
			var server = new Server(port, latestVersion, notice);
			server.Start();
			Console.WriteLine("listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
