// Stand-in for the game's servers: the program that runs them until it is stopped (Ctrl+C or SIGTERM).
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// dotnet run --project stubs/GameServer -- [--port N]   (default 8085; 0 picks a free port)
/// </summary>
public static class GameServerProgram
{
	const int DEFAULT_PORT = 8085;

	public static int Main(string[] args)
	{
		int port = DEFAULT_PORT;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
			{
				i++;
			}
			else
			{
				Console.Error.WriteLine("usage: GameServer [--port N]");
				return 2;
			}
		}

		GameServer server = GameServer.Start(port);
		Console.WriteLine("GameServer listening on " + server.BaseUrl + " (set GAME_STANDIN_URL=" + server.BaseUrl + ")");

		ManualResetEventSlim stop = new ManualResetEventSlim();
		using (PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); }))
		using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
		{
			stop.Wait();
		}
		server.Stop();
		return 0;
	}
}
