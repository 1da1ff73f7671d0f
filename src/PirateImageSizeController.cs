/*
 * Fits the bottom image to the container's width while keeping its aspect ratio. It then scales
 * the pirate by the image's new width relative to a reference width. It also starts the pirate
 * animation while this object is active and stops it when the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class PirateImageSizeController : MonoBehaviour
{
    public GameObject Pirate;
    public GameObject BottomImage;
    public GameObject Container;

    private float _scalePirate = 0;

    private bool _initialize = false;

    private int _count = 0;

    private bool _animationNeedSetActive = true;

        private float _startKoef = 2.3189f;
        private float _startDefaultWidth = 744.3777f;

    void Start ()
    {
    }

    void Update ()
    {
        // The sizing runs only once, because nothing resets _initialize. The animation, in
        // contrast, restarts every time the object is enabled again.
        if(gameObject.activeSelf)
        {
            if (!_initialize)
            {
                StartCoroutine(InitSize());
                _initialize = true;
                _animationNeedSetActive = true;
            }

            if(_animationNeedSetActive)
            {
                gameObject.GetComponent<PirateAnimationController>().StartAnimation();
                _animationNeedSetActive = false;
            }

        }
    }

    /// <summary>
    /// Stops the animation only if Update started it, then sets the flag so the next active frame
    /// starts it again.
    /// </summary>
    private void OnDisable()
    {
        if(!_animationNeedSetActive)
        {
            gameObject.GetComponent<PirateAnimationController>().StopAnimation();
            _animationNeedSetActive = true;
        }
    }

    public IEnumerator InitSize()
    {
        // Waits one frame before reading any sizes.
        yield return null;

        if(_startDefaultWidth == 0)
            yield break;

        _scalePirate = Pirate.GetComponent<RectTransform>().localScale.x;

        var widthOld = BottomImage.GetComponent<RectTransform>().sizeDelta.x;
        var heightOld = BottomImage.GetComponent<RectTransform>().sizeDelta.y;

        // For example, an 800 by 400 image has an aspect of 2, so a 600-wide container gives a 600
        // by 300 image.
        var aspectImage = widthOld / heightOld;

        var width = Container.GetComponent<RectTransform>().sizeDelta.x;
        // Height is width divided by the width/height ratio, keeping the image's original aspect.
        var height = (Container.GetComponent<RectTransform>().sizeDelta.x) / aspectImage;

        BottomImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        yield return null;

        // For example, a width of 600 gives 600 / 744.3777, or about 0.806, and the pirate's scale
        // is multiplied by this.
        var newScale = BottomImage.GetComponent<RectTransform>().sizeDelta.x / _startDefaultWidth;
        _count++;
        yield return null;

        _scalePirate *= newScale;
        yield return null;

        Pirate.GetComponent<RectTransform>().localScale = new Vector3(_scalePirate, _scalePirate, _scalePirate);
        yield return null;

        // Copies the final size into the LayoutElement so the layout keeps it.
        BottomImage.GetComponent<LayoutElement>().preferredWidth  = BottomImage.GetComponent<RectTransform>().sizeDelta.x;
        BottomImage.GetComponent<LayoutElement>().preferredHeight = BottomImage.GetComponent<RectTransform>().sizeDelta.y;

        yield return null;
    }
}
