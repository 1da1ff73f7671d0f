/*
 * Forwards the panel's button actions to HintConverter.I, and refreshes that converter once each
 * time this object is shown.
 */
using UnityEngine;

public class HintListener : MonoBehaviour
{
    private bool initBeforeShowing = false;

    void Start()
    {

    }

    void Update()
    {
        if (gameObject.activeSelf)
        {
            if (!initBeforeShowing)
            {
                // Runs once per showing. Only CloseDialog clears the flag.
                HintConverter.I.Init();
                initBeforeShowing = true;
            }
        }
    }

    public void BuyHints()
    {
        HintConverter.I.BuyHints();
    }

    public void WatchAdvertise()
    {
        HintConverter.I.WatchAdvertise();

    }

    public void CloseDialog()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
        initBeforeShowing = false;
    }
}
