using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers the two scenes and launches the game with the splash, on a host whose
/// setting points the server's host names at serverUrl.
/// </summary>
public static class GameStart
{
    public static void RegisterScenes()
    {
        SceneManager.Register(SplashScene.Name, SplashScene.Build);
        SceneManager.Register(GameScene.Name, GameScene.Build);
    }

    public static Host Launch(string dataPath, string serverUrl)
    {
        var host = new Host(dataPath, typeof(GameStart).Assembly);
        host.Hosts["api.cyretra.example"] = serverUrl;
        host.Hosts["google.com"] = serverUrl;
        host.Launch(RegisterScenes, SplashScene.Name);
        return host;
    }
}
