/*
 * Runs one word-puzzle round. It loads the level's words in the saved language, clears the
 * previous round's objects, lets CellController size the table from the letter count, builds the
 * big letter bubbles and the small answer bubbles, and fills in letters. Input arrives through
 * SelectBubble, which grows or shrinks a path of neighbouring bubbles, and through CheckWords,
 * which hands the path to SymbolsUtils and then tests for completion. Normal and daily levels
 * share these lists; _dailyQuestActive decides whether _level/_category or
 * _levelDaily/_levelDailyQuest is read when hints are counted, bubbles are built or the level
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {
    public static LevelManager I { get; set; }

    [HideInInspector]
    public List<string> _words = new List<string>();

    [Header("Game prefabs")]
    public GameObject PrefabBigBubble;
    public GameObject PrefabSmallBubble;
    public GameObject PrefabBubbleCompleteGame;
    public GameObject PrefabPanelBubbleWordCompleteGame;

    [Header("Prefabs containers")]
    public GameObject ContainerBigBubble;
    public GameObject ContainerPanelSmallBubble;
    public GameObject ContainerSmallBubble;
    public GameObject ContainerCompleteGameWords;

    // statistic text
    [Space(10)]
    [Header("Game statistic text")]
    public TextMeshProUGUI GemsText;
    public TextMeshProUGUI HintText;
    public Text text;

    // prize text
    [Header("Game prize text")]
    public TextMeshProUGUI GemsPrizeText;

    private CellController _cellController;

    /// <summary>
    /// Filled by CreateBubbles with one entry per table cell. _selectedBubbles holds the current
    /// path in touch order, and _smallBubbles is indexed by word position in HintManager.InitHint.
    /// </summary>
    [HideInInspector]
    public List<CellBubble> _bubbles;
    [HideInInspector]
    public List<CellBubble> _selectedBubbles;
    [HideInInspector]
    public List<CellSmallBubble> _smallBubbles;
    [HideInInspector]
    public Category _category;
    [HideInInspector]
    public Level _level;

    // для дейли квеста
    private IDailyQuest _levelDailyQuest;
    private LevelDaily _levelDaily;
    /// <summary>
    /// Set to false by StartLevel and to true by StartDailyQuestLevel; the branches between the two
    /// level kinds read it.
    /// </summary>
    private bool _dailyQuestActive;

    private void Awake() {
        I = this;
        InitValues();
    }

    private void InitValues() {
        GemsText.text = DataManager.I.GameDB.Gems.ToString();
        GemsPrizeText.text = DataManager.I.GameDB.LevelComleteReward.ToString();
    }

    private void Start() {
        LocalizationManager.OnChangeLocalization += RefreshLevelAfterLanguageChange;
    }

    // Стартуем уровень из меню выбора уровней
    public IEnumerator StartLevel(Category category, Level level) {
        _dailyQuestActive = false;
        _category = category;
        _level = level;
        // Single throws unless exactly one language entry matches the saved language.
        _words = level.languages.Single(l => l.language == DataManager.I.GameDB.Language).words;

        // ClearLevel destroys the old round before the new lists are made. Destroy only takes
        // effect at the end of the frame, which is why creation waits a frame below.
        ClearLevel();

        _cellController = new CellController();
        // логика расчета ячеек
        _cellController.DetectTableParameters(CountBubbles());

        yield return null;
        // CreateBubbles reads _cellController.CellCount, so DetectTableParameters must have run
        // first.
        CreateBubbles();

        // расчет ячеек и букв
        _cellController.CreateBubles(_bubbles, _words);
        // Runs last because it reads _smallBubbles, which CreateBubbles has just rebuilt.
        HintManager.I.InitHint();
    }

    // Стартуем уровень из меню выбора дневного уровня
    public IEnumerator StartDailyQuestLevel(IDailyQuest daily, LevelDaily levelDaily) {
        _dailyQuestActive = true;
        _levelDailyQuest = daily;
        _levelDaily = levelDaily;
        _words = levelDaily.languages.Single(l => l.language == DataManager.I.GameDB.Language).words;

        ClearLevel();

        _cellController = new CellController();
        // логика расчета ячеек
        _cellController.DetectTableParameters(CountBubbles());

        yield return null;
        CreateBubbles();

        // расчет ячеек и букв
        _cellController.CreateBubles(_bubbles, _words);
        HintManager.I.InitHint();
    }

    /// <summary>
    /// The incremented hintUse is saved and handed to CreateSmallBubblesGameObjects the next time
    /// this level is built.
    /// </summary>
    public void SetUseLevelHint() {
        if (_dailyQuestActive) {
            _levelDaily.hintUse++;
        }
        else {
            _level.hintUse++;
        }
        DataManager.I.SaveData();
    }

    // Закончили уровень
    public void SetLevelComplete() {
        StartCoroutine(CreateCompleteBubles());

        GameObject levelCompletePanel = UiManager.I.GetPanel(PanelType.LevelCompletePanel);
        StartCoroutine(levelCompletePanel.GetComponent<LevelCompleteController>().SetLevelImages());
        UiManager.I.OpenPanel(levelCompletePanel);

        // A level already marked complete shows a prize of 0 and skips the gem reward, promo
        // count, category check, session and analytics, so a replay pays nothing.
        if (_level.isComplete) {
            GemsPrizeText.text = "0";
        } else {
            DataManager.I.GameDB.UserPromoHolder.LevelsComplete += 1;
            GemsPrizeText.text = DataManager.I.GameDB.LevelComleteReward.ToString();
            BankManager.I.AddGems(DataManager.I.GameDB.LevelComleteReward);
            CategoryManager.I.CheckCategoryComplete(_category, _level);
            new SessionChange().CompleteLevel();
            AnaliticsManager.I.LevelFinished(_category.id, _level.number);
        }

        AudioManager.I.PlayAudio("Level done");
    }

    // Закончили дейли квест
    public void SetDailyLevelComplete() {
        StartCoroutine(CreateCompleteBubles());
        DailyQuestManager.I.SetPrizeText();

        GameObject levelCompletePanel = UiManager.I.GetPanel(PanelType.LevelCompletePanel);
        StartCoroutine(levelCompletePanel.GetComponent<LevelCompleteController>().SetDailyImages(_levelDailyQuest));
        UiManager.I.OpenPanel(levelCompletePanel);

        // Marks the daily entry whose number equals the stored dayNumber, not _levelDaily itself,
        // then advances dayNumber by one and saves. Single throws if no entry or several entries
        // match.
        LevelDaily level = DataManager.I.GameDB.DailyQuest.levels.Single(l => l.number == DataManager.I.GameDB.DailyQuest.dayNumber);
        level.isComplete = true;
        level.isOpen = false;
        DataManager.I.GameDB.DailyQuest.dayNumber += 1;
        DataManager.I.SaveData();

        AudioManager.I.PlayAudio("Level done");
    }

    private IEnumerator CreateCompleteBubles() {
        yield return null;
        BubblesFabric.CreateCompleteGameBubles(
            PrefabBubbleCompleteGame,
            _words,
            PrefabPanelBubbleWordCompleteGame,
            ContainerCompleteGameWords
        );
    }

    // Стартуем следующий уровень нажатием на кнопку
    public void StartNextLevel() {
        // Looks for number + 1 in the same category. When none exists it falls back to the first
        // level of the category with id + 1, and when that is missing too nothing happens.
        // SingleOrDefault returns null when nothing matches but throws on duplicates.
        Level nextLevel = _category.levels.SingleOrDefault(l => l.number == (_level.number + 1));
        if (nextLevel != null) {
            ScreenController.getInstance().PrevScreen();
            CategoryManager.I.SelectCategory(_category.id);
            CategoryManager.I.SelectLevel(_category, nextLevel);
        }
        else {
            Category nextCategory = DataManager.I.GameDB.AllLevelsInfo.SingleOrDefault(c => c.id == _category.id + 1);
            if (nextCategory != null) {
                ScreenController.getInstance().PrevScreen();
                CategoryManager.I.SelectCategory(nextCategory.id);
                Level level = nextCategory.levels[0];
                CategoryManager.I.SelectLevel(nextCategory, level);
            }
        }
    }

    public void StartFirstOpenLevel() {
        Level level = LevelUtil.GetOpenLevel();
        Category category = LevelUtil.GetCurrentCategory(level);

        if (level != null && category != null) {
            CategoryManager.I.SelectCategory(category.id);
            CategoryManager.I.SelectLevel(category, level);
        }
        else {
            // With no open level or category, the screen stack is reset and the panel named
            // LobbyPanel is opened; Single throws unless that name occurs exactly once.
            ScreenController.getInstance().RefreshScreenStack();
            GameObject lobbyPanel = UiManager.I.GamePanels.Single(p => p.name == "LobbyPanel");
            UiManager.I.OpenPanel(lobbyPanel);
        }
    }

    // Выбрали символ
    public void SelectBubble(GameObject _gameObject) {
        // A tap on a free bubble extends the path only if it is in borderObjects of the last
        // selected bubble, or it starts a path when none exists. A tap on the second-to-last
        // bubble removes the last one; for example, path A, B, C and a tap on B leaves A, B.
        foreach (CellBubble cb in _bubbles) {
            // isSelected stops a bubble from entering the path twice, so the Remove below drops
            // the last entry.
            if ((cb.bubble == _gameObject) && !cb.isSelected && !cb.isFinded && !cb.isEmpty) {
                if (_selectedBubbles.Count > 0) {
                    // If not correct sequential select
                    CellBubble cbLast = _selectedBubbles[_selectedBubbles.Count - 1];
                    bool correctSelect = false;
                    foreach (CellBubble b in cbLast.borderObjects) {
                        if (b.bubble == _gameObject) {
                            correctSelect = true;
                            break;
                        }
                    }
                    if (!correctSelect)
                        return;
                }
                _selectedBubbles.Add(cb);
                cb.isSelected = true;
                cb.bubble.GetComponent<ChangeBubble>().SetSelectedState();
                BubbleDrawController.I.AddBubble(_gameObject);
                AudionHelper.PlaySoundSetBubble();
            }
            else if ((cb.bubble == _gameObject) && cb.isSelected && (_selectedBubbles.Count > 1) && (_selectedBubbles[_selectedBubbles.Count - 2] == cb)) {
                _selectedBubbles[_selectedBubbles.Count - 1].bubble.GetComponent<ChangeBubble>().SetDefaultState();
                _selectedBubbles[_selectedBubbles.Count - 1].isSelected = false;
                _selectedBubbles.Remove(_selectedBubbles[_selectedBubbles.Count - 1]);
                BubbleDrawController.I.DeleteLastPathEffect();
            }
        }
    }

    // Проверяем выбранные символы
    public void CheckWords() {
        // SymbolsUtils decides which selected bubbles count as found. Those left with isFinded
        // false lose their selection and return to the default look, and found ones switch to the
        // found look.
        SymbolsUtils.CheckWords(_cellController, _selectedBubbles, _smallBubbles, _words);

        foreach (CellBubble cb in _selectedBubbles) {
            ChangeBubble changeBubble = cb.bubble.GetComponent<ChangeBubble>();
            if (!cb.isFinded) {
                cb.isSelected = false;
                cb.isFinded = false;
                changeBubble.SetDefaultState();
            }
            else {
                changeBubble.SetBubbleFindedState();
            }
        }

        // The path is emptied whether or not a word matched, so the next touch starts a new path.
        _selectedBubbles.Clear();
        // очищаем whitePath
        BubbleDrawController.I.DestroyBubles();

        CheckLevelComplete();
    }

    // Проверка закончен ли уровень
    private void CheckLevelComplete() {
        foreach (CellBubble cb in _bubbles) {
            // Bubbles with a disabled Image do not count. Any visible bubble not yet found ends
            // the check early; otherwise the level-complete branch runs.
            if (!cb.bubble.GetComponent<Image>().enabled)
                continue;
            if (!cb.isFinded) {
                return;
            }
        }
        //Level Complete!

        if (_dailyQuestActive) {
            SetDailyLevelComplete();
        } else {
            SetLevelComplete();
        }
    }

    // Количество символов
    private int CountBubbles() {
        // Total letters across all words; for example, CAT and DOG give 6. DetectTableParameters
        // sizes the table from this count.
        int count = 0;
        foreach (string word in _words) {
            count += word.Length;
        }
        return count;
    }

    // Создаем символы на уровне
    private void CreateBubbles() {
        _bubbles = BubblesFabric.CreateBubbleGameObject(
            _cellController.CellCount,
            PrefabBigBubble,
            ContainerBigBubble
        );
        ColorProvider.getInstance().ActualColor = DataManager.I.GameDB.color;
        if (_dailyQuestActive) {
            _smallBubbles = BubblesFabric.CreateSmallBubblesGameObjects(
                _levelDaily.hintUse,
                _words,
                PrefabSmallBubble,
                ContainerSmallBubble,
                ContainerPanelSmallBubble
                );
        } else {
            _smallBubbles = BubblesFabric.CreateSmallBubblesGameObjects(
                _level.hintUse,   // Устанавливаем кол-во видимых букв из _level
                _words,
                PrefabSmallBubble,
                ContainerSmallBubble,
                ContainerPanelSmallBubble
                );
        }
    }

    // очищаем старый уровень
    private void ClearLevel() {
        // удаляем объекты
        foreach (CellBubble cb in _bubbles) {
            // Children of each bubble object, the selected bubbles and the small bubble objects
            // are destroyed before the lists are replaced, and then the three containers are
            // emptied.
            ClearChild(cb.bubble.transform);
        }

        foreach (CellBubble cb in _selectedBubbles) {
            ClearChild(cb.bubble.transform);
        }

        foreach (CellSmallBubble cb in _smallBubbles) {
            ClearGameObjects(cb.bubble);
        }

        _bubbles = new List<CellBubble>();
        _selectedBubbles = new List<CellBubble>();
        _smallBubbles = new List<CellSmallBubble>();

        ClearChild(ContainerPanelSmallBubble.transform);
        ClearChild(ContainerBigBubble.transform);
        ClearChild(ContainerCompleteGameWords.transform);
    }

    private void RefreshLevelAfterLanguageChange() {
        const int LEVEL_DIALOG_SCREEN = 3;
        // Restarts the round only when the screen stack holds at least three screens. The restart
        // reloads the words in the new language and, through ClearLevel, discards the current path
        // and board.
        if (ScreenController.getInstance().GetScreenStackSize() < LEVEL_DIALOG_SCREEN) {
            return;
        }

        if (_dailyQuestActive) {
            StartCoroutine(StartDailyQuestLevel(_levelDailyQuest, _levelDaily));
        } else {
            StartCoroutine(StartLevel(_category, _level));
        }
    }

    private void ClearGameObjects(List<GameObject> list) {
        foreach (GameObject gameObject in list) {
            Destroy(gameObject);
        }
    }

    private void ClearChild(Transform parent) {
        // Destroy is deferred until the end of the frame, so walking the children while destroying
        // them does not change the set being walked.
        foreach (Transform child in parent) {
            Destroy(child.gameObject);
        }
    }

    private void OnDestroy() {
        // Unsubscribes from the static event so it no longer calls into a destroyed manager.
        LocalizationManager.OnChangeLocalization -= RefreshLevelAfterLanguageChange;
    }
}
