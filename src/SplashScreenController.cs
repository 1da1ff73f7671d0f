/*
 * Loads the target scene in the background while the logo fades in, and lets the scene activate
 * only after the fade ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreenController : MonoBehaviour
{
    public Image Logo;
    public string SceneName = string.Empty;

    private AsyncOperation asyncOperation;
    private bool startFadeOut = false;

    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;

        // The fade completes after two seconds, so asyncOperation is assigned by the time the
        // callback reads it.
        Logo.DOFade(1f, 2f)
            .SetEase(Ease.InQuad)
            .OnComplete(() =>
            {
                asyncOperation.allowSceneActivation = true;
            });

        asyncOperation = SceneManager.LoadSceneAsync(SceneName);
        // While activation is held, Unity stops the load's progress at 0.9 until activation is
        // allowed.
        asyncOperation.allowSceneActivation = false;
    }

    void Update()
    {
        // Sets startFadeOut once the load passes 0.85 progress.
        if (asyncOperation != null && asyncOperation.progress > 0.85)
            startFadeOut = true;
    }
}
