using System;
using System.IO;
using GameServerStandIn;

/// <summary>
/// Starts the server stand-in and the game. Settings: GAME_DATA_PATH (the saved data, default
/// ./save) and GAME_SERVER_PORT (default 8765).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
        int port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765");

        using (var server = new GameServer(Path.Combine(dataPath, "server"), port))
        {
            var host = GameStart.Launch(dataPath, server.Url);
            host.RunConsole(Console.In, Console.Out);
        }
    }
}
