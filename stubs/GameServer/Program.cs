/*
 * Starts the game server stand-in: dotnet run --project stubs/GameServer -- --port 8765
 * It listens on 127.0.0.1 until stopped (Ctrl+C).
 */
using System;
using System.Threading;

/// <summary>
/// Any argument other than a valid --port N prints the usage and returns exit code 2; otherwise the
/// server runs until a stop signal.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int port = GameServer.DEFAULT_PORT;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out int p)) { port = p; i++; }
            else { Console.Error.WriteLine("usage: GameServer [--port N]"); return 2; }
        }
        using (GameServer server = new GameServer(port))
        using (ManualResetEvent stop = new ManualResetEvent(false))
        {
            server.Start();
            Console.WriteLine("game server stand-in on " + server.Address);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
        }
        return 0;
    }
}
