/*
 * After a set delay, fades the splash background and logo to transparent, then destroys this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashFadeOutController : MonoBehaviour
{
    public Image Background;
    public Image Logo;

    public float WaitForStartAnimation = 1f;
    public float AnimDuration = 0.7f;


    void Awake()
    {
        gameObject.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        // The delay and the fade length are inspector values, in seconds.
        yield return new WaitForSeconds(WaitForStartAnimation);

        // Both fades end by destroying this object, and they use the same duration.
        Background.DOFade(0, AnimDuration)
            .OnComplete(() =>
            {
                Destroy(gameObject);
            });

        Logo.DOFade(0, AnimDuration)
            .OnComplete(() =>
            {
                Destroy(gameObject);
            });
    }
}
