/*
 * Builds clickable category tiles from the saved level info and, for a chosen category, a matching
 * set of level tiles, then switches to the right panel. _categories is the list held in GameDB,
 * while _categoriesObjects and _levelsObjects hold the spawned tiles, which are destroyed and
 * rebuilt on each build. SelectCategory and SelectLevel store _curentCategory so that
 * ChangeCategoryLanguage, run on a localization change, can rebuild both lists with the new text.
 * CreateLevels depends on CreateCategories having run, because it copies its difficulty sprite
 * from the category tile with the same id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class CategoryManager : MonoBehaviour 
{
    public static CategoryManager I { get; set; }
    #region Sprites
    [Header("Main category image")]
    public Sprite OpenCompleteCategory;
    public Sprite OpenCategory;
    public Sprite LockCategory;

    [Header("Difficult category image")]
    public Sprite CategoryEasy;
    public Sprite CategoryNormal;
    public Sprite CategoryHard;

    [Header("Main Level image")]
    public Sprite OpenCompleteLevel;
    public Sprite OpenLevel;
    public Sprite LockLevel;


    public Image CategoryDifficultImage;

    public TextMeshProUGUI CategoryHeadText;
    public TextMeshProUGUI CategoryLevelHeadText;
    #endregion

    #region Objects
    [Header("Color category text")]
    public Color OpenCompleteColor;
    public Color OpenColor;
    public Color LockColor;

    [Space(10)]
    [Header("Category Prefab")]
    public GameObject CategoryPrefab;
    public GameObject CategoryContainer;

    [Space(10)]
    [Header("Level Prefab")]
    public GameObject LevelPrefab;
    public GameObject LevelContainer;
    #endregion

    private List<Category> _categories;
    private List<GameObject> _categoriesObjects;

    private List<Level> _levels;
    private List<GameObject> _levelsObjects;

    private Category _curentCategory;
    private void Awake()
    {
        I = this;
        _categoriesObjects = new List<GameObject>();
        _levels = new List<Level>();
        _levelsObjects = new List<GameObject>();
    }

    private void Start()
    {
        _categories = DataManager.I.GameDB.AllLevelsInfo;
        LocalizationManager.OnChangeLocalization += ChangeCategoryLanguage;
        CreateCategories();
    }

    public void SelectCategory(int categoryId)
    {
        Debug.Log($"Click to category Id: {categoryId}");
        // Single throws unless exactly one category has this id, so ids in the level info must be
        // unique.
        Category category = _categories.Single(s => s.id == categoryId);
        if (category == null)
        {
            return;
        }

        // Old level tiles are destroyed before the new list is built so the container does not
        // collect duplicates.
        GameObjectUtil.DestroyGameObjects(_levelsObjects);
        _levelsObjects = new List<GameObject>();
        // Remembered so that a language change rebuilds the level list on screen.
        _curentCategory = category;
        CreateLevels(category);
        UiManager.I.OpenPanel(UiManager.I.GetPanel(PanelType.LevelsPanel));
    }

    public void SelectLevel(Category category, Level level)
    {
        _curentCategory = category;
        // The coroutine runs on this component, so it lives only while this object stays active.
        StartCoroutine(LevelManager.I.StartLevel(category, level));
        UiManager.I.OpenPanel(UiManager.I.GetPanel(PanelType.GamePanel));
    }

    public void CheckCategoryComplete(Category category, Level level)
    {
        // The tile lists are passed along so the utility can restyle both the category and level
        // tiles after a level ends.
        GameStatusUtil.ChangeCategoryStatus(category, level, _categories, _categoriesObjects, _levelsObjects);
    }

    private void CreateCategories()
    {
        // Rebuilding starts from an empty container; without this a language change would stack a
        // second set of tiles.
        ClearGameObject(_categoriesObjects);
        _categoriesObjects = new List<GameObject>();
        foreach (Category category in _categories)
        {
            GameObject cat = Instantiate(CategoryPrefab, Vector2.zero, Quaternion.identity, CategoryContainer.transform);
            GameStatusUtil.SetCategoryParameters(category, cat);
            GameStatusUtil.SetImageDifficult(category, cat);
            // The id stored on the tile is what CreateLevels later matches to find this tile
            // again.
            cat.GetComponent<CategoryClickListener>().CategoryId = category.id;
            // The "cat_header" template gets the category id as its first argument.
            cat.GetComponentInChildren<TextMeshProUGUI>().text = string.Format(LocalizationManager.GetTextByKey("cat_header"), category.id);
            _categoriesObjects.Add(cat);

        }
    }

    public void CreateLevels(Category category)
    {
        _levels = new List<Level>();
        ClearGameObject(_levelsObjects);
        _levelsObjects = new List<GameObject>();

        string head = string.Format(LocalizationManager.GetTextByKey("cat_header"), category.id);
        CategoryHeadText.text = head;
        CategoryLevelHeadText.text = head;

        // This takes the second Image found in the matching tile's hierarchy, so the Image order
        // in the category prefab decides which sprite is shown in the header.
        CategoryDifficultImage.sprite = _categoriesObjects.Single(s => s.GetComponent<CategoryClickListener>().CategoryId == category.id)
            .GetComponentsInChildren<Image>()[1].sprite;
        foreach (Level level in category.levels)
        {
            GameObject lev = Instantiate(LevelPrefab, Vector2.zero, Quaternion.identity, LevelContainer.transform);
            GameStatusUtil.SetLevelParameters(level, lev);
            lev.GetComponent<LevelClickListener>().level = level;
            lev.GetComponent<LevelClickListener>().category = category;
            // The level prefab's first text component receives the bare number and the second
            // receives the localized label, so the order of those components in the prefab
            // matters.
            lev.GetComponentsInChildren<TextMeshProUGUI>()[0].text = level.number.ToString();
            string text = LocalizationManager.GetTextByKey("level_number_text");
            lev.GetComponentsInChildren<TextMeshProUGUI>()[1].text = string.Format(text, level.number);
            _levels.Add(level);
            _levelsObjects.Add(lev);
        }
    }

    private void ChangeCategoryLanguage()
    {
        CreateCategories();
        // The value is null until a category or level has been chosen; in that case only the
        // category tiles are rebuilt.
        if (_curentCategory == null)
        {
            return;
        }
        CreateLevels(_curentCategory);
    }

    /// <summary>
    /// Clear all levels/
    /// </summary>
    /// <param name="objects"></param>
    private void ClearGameObject(List<GameObject> objects)
    {
        foreach (GameObject obj in objects)
        {
            Destroy(obj.gameObject);
        }
    }

    private void OnDestroy()
    {
        LocalizationManager.OnChangeLocalization -= ChangeCategoryLanguage;
    }
}
