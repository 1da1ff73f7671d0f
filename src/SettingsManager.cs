/*
 * Drives the settings screen: sound and music toggles, color and language choice, starting the
 * tutorial and rating the game. Choices are written to DataManager.I.GameDB and saved only when
 * they differ from the stored value. The panels of choice items are then redrawn from the stored
 * value, marking each matching item as selected. At Start, InitLanguagePanel applies the stored
 * language to LocalizationManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SettingsManager : MonoBehaviour
{
    [Header("Settings panel")]
    public GameObject SettingsPanel;
    public GameObject ColorPanel;
    public GameObject LanguagePanel;

    public TextMeshProUGUI LanguageText;

    private GameObject soundOn;
    private GameObject soundOff;

    private GameObject musicOn;
    private Image musicOff;

    public static SettingsManager I
    {
        get;
        set;
    }

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        InitSettings();
    }


    private void InitSettings()
    {
        InitColorItems();
        InitLanguagePanel();
    }

    #region Audio / music toggle
    public void ToggleSound()
    {
        AudioManager.I.ToggleAudioEffects();
    }

    public void ToggleMusic()
    {
        AudioManager.I.ToggleMusicEffects();
    }
    #endregion

    #region Coloring

    public void OpenChangeColor()
    {
        UiManager.I.ShowDialogPanel(UiManager.I.ColorDialog);
    }

    public void OpenChangeLanguage()
    {
        UiManager.I.ShowDialogPanel(UiManager.I.LanguageDialog);
    }

    public void SelectColor(GameObject item)
    {
        BubbleColor fromColor = DataManager.I.GameDB.color;
        BubbleColor toColor = item.GetComponent<ColorItem>().color;
        if (fromColor != toColor)
        {
            DataManager.I.GameDB.color = toColor;
            DataManager.I.SaveData();
        }
        SettingsPanel.SetActive(false);
        // Set even when the color did not change, so ColorProvider always holds the chosen color.
        ColorProvider.getInstance().ActualColor = toColor;
        InitColorItems();
    }


    /// <summary>
    /// Called from a language item in the panel. The enum value's name becomes the Localization
    /// string, and the bank is rebuilt after a change.
    /// </summary>
    public void SelectLanguage(GameObject item)
    {
        LanguageEnum fromLanguage = DataManager.I.GameDB.Language;
        LanguageEnum toLanguage = item.GetComponent<LanguageItem>().language;
        if (fromLanguage != toLanguage)
        {
            DataManager.I.GameDB.Language = toLanguage;
            DataManager.I.SaveData();
            LocalizationManager.Localization = toLanguage.ToString();
            BankManager.I.InitBank();
        }
        SettingsPanel.SetActive(false);
        InitLanguagePanel();
    }
    #endregion
    /// <summary>
    /// Makes the same change as the GameObject overload but leaves SettingsPanel open.
    /// </summary>
    public void SelectLanguage(LanguageEnum languageItem)
    {
        LanguageEnum fromLanguage = DataManager.I.GameDB.Language;
        if (fromLanguage != languageItem)
        {
            DataManager.I.GameDB.Language = languageItem;
            DataManager.I.SaveData();
            LocalizationManager.Localization = languageItem.ToString();
            BankManager.I.InitBank();
        }
        InitLanguagePanel();
    }

    public void StartTutorial()
    {
        UiManager.I.StartTutorial();
    }

    public void RateGameClickButton()
    {
        // Rating needs a connection; without one an error dialog is shown and nothing else
        // happens.
        if (!ConnectionListener.I.CheckConnection())
        {
            DialogHelper.I.NoConnectionErrorDialog();
            return;
        }
        UiManager.I.RateGame();
    }

    /// <summary>
    /// Each child of ColorPanel must carry a ColorItem and children named ImageSelect and
    /// ImageEmpty. Children whose color matches the saved color show ImageSelect, and the rest show
    /// ImageEmpty.
    /// </summary>
    private void InitColorItems()
    {
        BubbleColor color = DataManager.I.GameDB.color;
        foreach (Transform item in ColorPanel.transform)
        {
            ColorItem ci = item.gameObject.GetComponent<ColorItem>();
            ci.Selected = ci.color == color ? true : false;
            item.Find("ImageSelect").gameObject.SetActive(ci.Selected);
            item.Find("ImageEmpty").gameObject.SetActive(!ci.Selected);
        }
    }

    private void InitLanguagePanel()
    {
        LanguageEnum lang = DataManager.I.GameDB.Language;
        // Reapplied on every redraw, so the saved language is also set when the screen starts.
        LocalizationManager.Localization = lang.ToString();
        foreach (Transform item in LanguagePanel.transform)
        {
            LanguageItem li = item.gameObject.GetComponent<LanguageItem>();
            li.Selected = li.language == lang ? true : false;
            if (li.language == lang)
            {
                li.Selected = true;
                LanguageText.text = lang.ToString();
            }
            else
            {
                li.Selected = false;
            }
            item.Find("ImageSelect").gameObject.SetActive(li.Selected);
            item.Find("ImageEmpty").gameObject.SetActive(!li.Selected);
        }
    }
}
