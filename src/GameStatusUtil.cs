/*
 * Updates category and level progress when a level is completed and styles the category and level
 * buttons to match. ChangeCategoryStatus marks the level complete and opens the next level. Once
 * every level of the category is complete, it marks the category complete, opens the category
 * whose id is one higher together with its first level, and shows the completion dialog if every
 * category is complete. It restyles the affected buttons through SetLevelParameters and
 * SetCategoryParameters, which take sprites and colours from CategoryManager, then stores the
 * categories in DataManager and saves.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameStatusUtil
{
    public static void ChangeCategoryStatus(Category category, Level level, List<Category> categories, List<GameObject> categoriesObjects, List<GameObject> levelsObjects)
    {
        int completeLevelNumber = level.number;
        int categoryId = category.id;

        // Single throws unless exactly one level has that number, and that exception is not
        // caught.
        var iamCurrentLevel = category.levels.Single(l => l.number == completeLevelNumber);
        iamCurrentLevel.isComplete = true;

        try
        {
            // The level button lookups are wrapped in try/catch, so a missing or duplicated level
            // button is only logged and the model update goes on.
            var levelGO = levelsObjects.Single(l => l.GetComponent<LevelClickListener>().level.number == completeLevelNumber);
            SetLevelParameters(level, levelGO);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }

        foreach (var levelNext in category.levels)
        {
            // Only the level numbered one higher is opened, and only if it is not already
            // complete.
            if (completeLevelNumber + 1 == levelNext.number && levelNext.isComplete != true)
            {
                levelNext.isOpen = true;
                try
                {
                    var levelGONext = levelsObjects.Single(l => l.GetComponent<LevelClickListener>().level.number == levelNext.number);
                    SetLevelParameters(levelNext, levelGONext);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                }
                break;
            }
        }

        int notCompleteLevels = category.levels.Count(l => l.isComplete != true);
        if (notCompleteLevels == 0)
        {
            var currentCategory = categories.Single(c => c.id == categoryId);
            currentCategory.isComplete = true;

            AnaliticsManager.I.CategoryFinished(category.id, level.number);

            // The dialog shows only when the loop reaches the last category without meeting an
            // incomplete one: with three categories all complete it fires at index 2, and if the
            // second is incomplete the loop stops at index 1.
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].isComplete)
                {
                    if (i == categories.Count - 1)
                    {
                        DialogHelper.I.CompleteGameDialog();
                        UiManager.I.ShowPrevScreen();
                        UiManager.I.ShowPrevScreen();
                        UiManager.I.ShowPrevScreen();
                    }
                }
                else
                {
                    break;
                }
            }

            // Unlike the level lookups, these Single calls are not guarded, so a missing or
            // duplicated category button throws.
            var categoryGO = categoriesObjects.Single(c => c.GetComponent<CategoryClickListener>().CategoryId == categoryId);
            SetCategoryParameters(category, categoryGO);
            foreach (var categoryNext in categories)
            {
                // The next category is found by id plus one, not by list position, and it must
                // hold at least one level for levels[0].
                if (categoryId + 1 == categoryNext.id)
                {
                    categoryNext.isOpen = true;
                    var categoryGONext = categoriesObjects.Single(c => c.GetComponent<CategoryClickListener>().CategoryId == categoryNext.id);
                    SetCategoryParameters(categoryNext, categoryGONext);
                    categoryNext.levels[0].isOpen = true;
                    break;
                }
            }

            new SessionChange().CompleteCategory();
        }

        // The whole list is written back and saved, even when only a level changed.
        DataManager.I.GameDB.AllLevelsInfo = categories;
        DataManager.I.SaveData();
    }

    public static void SetCategoryParameters(Category category, GameObject categoryGO)
    {
        // A locked category gets the lock sprite, a disabled button and the lock colour, then
        // returns early.
        if (!category.isOpen)
        {
            categoryGO.GetComponent<Image>().sprite = CategoryManager.I.LockCategory;
            categoryGO.GetComponent<Button>().enabled = false;
            categoryGO.GetComponentInChildren<TextMeshProUGUI>().color = CategoryManager.I.LockColor;
            return;
        }

        if (category.isOpen && category.isComplete)
        {
            categoryGO.GetComponent<Button>().enabled = true;
            categoryGO.GetComponent<Image>().sprite = CategoryManager.I.OpenCompleteCategory;
            categoryGO.GetComponentInChildren<TextMeshProUGUI>().color = CategoryManager.I.OpenCompleteColor;
        }
        else
        {
            categoryGO.GetComponent<Button>().enabled = true;
            categoryGO.GetComponent<Image>().sprite = CategoryManager.I.OpenCategory;
            categoryGO.GetComponentInChildren<TextMeshProUGUI>().color = CategoryManager.I.OpenColor;
        }
    }

    public static void SetLevelParameters(Level level, GameObject levelGO)
    {

        Sprite mySprite = null;
        // The level button needs at least two TextMeshProUGUI below it; for an open, unfinished
        // level the first text uses the complete colour and the second the open colour.
        var tmps = levelGO.GetComponentsInChildren<TextMeshProUGUI>();

        if (!level.isOpen)
        {
            levelGO.GetComponent<Button>().enabled = false;
            mySprite = CategoryManager.I.LockLevel;

            tmps[0].color = CategoryManager.I.LockColor;
            tmps[1].color = CategoryManager.I.LockColor;
        }
        else if (level.isOpen && level.isComplete)
        {
            levelGO.GetComponent<Button>().enabled = true;
            mySprite = CategoryManager.I.OpenCompleteLevel;

            tmps[0].color = CategoryManager.I.OpenCompleteColor;
            tmps[1].color = CategoryManager.I.OpenCompleteColor;
        }
        else
        {
            levelGO.GetComponent<Button>().enabled = true;
            mySprite = CategoryManager.I.OpenLevel;

            tmps[0].color = CategoryManager.I.OpenCompleteColor;
            tmps[1].color = CategoryManager.I.OpenColor;
        }

        levelGO.GetComponent<Image>().sprite = mySprite;
    }

    public static void SetImageDifficult(Category category, GameObject categoryGO)
    {
        // If the object has an Image of its own, GetComponentsInChildren lists it first, so index
        // 1 is then the first Image beneath it; a difficulty outside the three cases leaves the
        // sprite unchanged.
        switch (category.difficult)
        {
            case DifficultEnum.Easy:
                categoryGO.GetComponentsInChildren<Image>()[1].sprite = CategoryManager.I.CategoryEasy;
                break;
            case DifficultEnum.Normal:
                categoryGO.GetComponentsInChildren<Image>()[1].sprite = CategoryManager.I.CategoryNormal;
                break;
            case DifficultEnum.Hard:
                categoryGO.GetComponentsInChildren<Image>()[1].sprite = CategoryManager.I.CategoryHard;
                break;
        }
    }
}
