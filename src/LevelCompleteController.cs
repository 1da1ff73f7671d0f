/*
 * Sets up the completion screen for one of two modes. The level mode shows the gem icon and the
 * next-level button. The daily mode shows the icon that matches the prize type and the daily-prize
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelCompleteController : MonoBehaviour
{
    [Header("Icons")]
    public GameObject GemsIcon;
    public GameObject HintIcon;

    [Header("Buttons")]
    public GameObject ButtonNextLevel;
    public GameObject ButtonGetDailyPrize;

    /// <summary>
    /// All changes happen as soon as the coroutine starts; the single yield only ends it a frame
    /// later.
    /// </summary>
    public IEnumerator SetLevelImages()
    {
        GemsIcon.SetActive(true);
        HintIcon.SetActive(false);

        ButtonNextLevel.SetActive(true);
        ButtonGetDailyPrize.SetActive(false);

        yield return null;
    }

    public IEnumerator SetDailyImages(IDailyQuest daily)
    {
        // A gem prize shows the gem icon; any other prize type shows the hint icon.
        var typePrize = daily.GetPrizeType() == DailyTypePrize.GemsPrize;

        SetValues(typePrize);
        yield return null;
    }

    private void SetValues(bool flag)
    {
        GemsIcon.SetActive(flag);
        HintIcon.SetActive(!flag);

        ButtonNextLevel.SetActive(false);
        ButtonGetDailyPrize.SetActive(true);
    }
}
