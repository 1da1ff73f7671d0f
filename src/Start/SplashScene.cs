using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The splash scene: the logo fades in while the game scene loads.
/// </summary>
public static class SplashScene
{
    public const string Name = "Splash";

    public static void Build()
    {
        var canvas = SceneKit.Node("Canvas", null, 1080, 1920, 540, 960);
        canvas.AddComponent<Canvas>();
        SceneKit.Picture("Background", canvas, 1080, 1920).color = Color.black;
        var logo = SceneKit.Picture("Logo", canvas, 600, 600, 0, 0, SceneKit.Blank("logo"));
        logo.color = new Color(1, 1, 1, 0);

        var splash = SceneKit.Node("Splash", canvas, 1080, 1920).AddComponent<SplashScreenController>();
        splash.Logo = logo;
        splash.SceneName = GameScene.Name;
    }
}
