/*
 * Central UI controller. Awake sets it as singleton, and Start opens the lobby and applies the
 * saved color. Game panels are swapped through OpenPanel, which hides every panel, shows one with
 * a fade or slide and records it in ScreenController for back navigation. Escape is handled in a
 * fixed priority order. Dialogs live under a parent container with a shared Background, and are
 * hidden as a group by DisableDialogPanels. ChangeColor repaints backgrounds and every bubble cell
 * whenever ColorProvider raises its event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;

public class UiManager : MonoBehaviour
{
    public static UiManager I { get; set; }
    [Header("Game Panels")]
    public List<GameObject> GamePanels;
    [Space(10)]
    [Header("Dialog Panels")]
    public GameObject ColorDialog;
    public GameObject LanguageDialog;
    public GameObject Dialog;
    public GameObject DialogBuyHint;
    public GameObject TutorialWindow;
    public GameObject Background;
    [Space(10)]
    [Header("Top UI")]
    public GameObject Gems;
    public GameObject BackButton;
    [Space(10)]
    [Header("Color Images")]
    public GameObject BackgroundCommon;
    public GameObject BackgroundLobbi;
    public List<Sprite> BackgroundCommonColor;
    public List<Sprite> BackgroundLobbiColor;
    public List<Sprite> BubbleColorImage;
    public List<Sprite> BubbleFindedImage;
    [Header("Color text")]
    public Color blue, gray, pink, turquoise;
    [Header("Canvas")]
    public GameObject MainCanvas;
    public GameObject DialogPanel;
    [HideInInspector]
    public float timePanelAnimation = 0.3f;
    [HideInInspector]
    public float timeDialogAnimation = 0.25f;
    private GameObject _topBubbles;
    private GameObject _backButton;
    void Awake()
    {
        I = this;
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;
    }

    void Start()
    {
        // OpenPanel toggles these tagged objects, so it needs Start to have found them first.
        _topBubbles = GameObject.FindGameObjectWithTag("TopBubbles");
        _backButton = GameObject.FindGameObjectWithTag("ButtonBack");
        // The color dialog container starts hidden; Escape closes it while open.
        ColorDialog.transform.parent.gameObject.SetActive(false);
        // Single throws unless exactly one panel is named LobbyPanel.
        var lobbyPanel = GamePanels.Single(p => p.name == "LobbyPanel");
        OpenPanel(lobbyPanel);
        // Subscribing and then applying the current color makes the visuals match the saved choice
        // at launch.
        ColorProvider.getInstance().OnColorChangeEvent += ChangeColor;
        ChangeColor(ColorProvider.getInstance().ActualColor);
    }

    private void Update()
    {
        // Escape handling order is tutorial first, then the color dialog, then quitting on the
        // first screen or going back.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.I.PlayAudio("UI click", false);
            if (TutorialManager.I.IsTutorialActive)
            {
                // The help tutorial is shown over a level and closes back to it.
                if (GetPanel(PanelType.GamePanel).activeSelf)
                {
                    TutorialManager.I.CloseTutorial();
                    return;
                }
                // A tutorial shown outside a level clears the screen history and returns to the
                // lobby.
                ScreenController.getInstance().RefreshScreenStack();
                var lobbyPanel = GamePanels.Single(p => p.name == "LobbyPanel");
                OpenPanel(lobbyPanel);
                TutorialManager.I.CloseTutorialType();
                return;
            }
            if (ColorDialog.transform.parent.gameObject.activeSelf)
            {
                ColorDialog.transform.parent.gameObject.SetActive(false);
                return;
            }
            if (ScreenController.getInstance().FirstScreenActive())
            {
                Application.Quit();
            }
            else
            {
                ShowPrevScreen();
            }
        }
    }

    // Top Buttons
    public void StartTutorial()
    {
        TestDialogCreator();
    }

    public void RateGame()
    {
        // Only reachability is checked here, not an actual request.
        if (!ConnectionListener.I.CheckConnection())
        {
            DialogHelper.I.NoConnectionErrorDialog();
            return;
        }

        // Opens the store page for this app's own identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);
        _rateProcess = true;
    }

    public void DailyQuest()
    {
        TestDialogCreator2();
    }

    // Game Panels
    public void OpenPanel(GameObject panel)
    {
        // C# prefers this one-argument overload over the optional parameter, so it forwards with
        // direction 1 explicitly.
        OpenPanel(panel, 1);
    }

    public void OpenPanel(GameObject panel, int direction = 1)
    {
        // Until the tutorial is passed, opening categories shows the game tutorial instead and the
        // panel stays closed.
        if (!DataManager.I.GameDB.IsTutorialPassed && panel.name == "CategoriesPanel")
        {
            TutorialManager.I.ShowGameTutorial();
            return;
        }
        // Only one game panel is visible at a time.
        DisablePanels();

        panel.SetActive(true);
        // Every opened panel is pushed onto the screen stack, including ones reached by going
        // back.
        ScreenController.getInstance().AddScreen(panel);

        if (panel.name == "LobbyPanel")
        {
            // The lobby hides the top bubbles and back button and fades in from full transparency.
            _topBubbles.SetActive(false);
            _backButton.SetActive(false);
            panel.GetComponent<CanvasGroup>().alpha = 0;
            panel.GetComponent<CanvasGroup>().DOFade(1, timePanelAnimation).SetEase(Ease.Linear);
        }
        else
        {
            _topBubbles.SetActive(true);
            _backButton.SetActive(true);
            // Direction 1 starts the panel at x=1200, sliding in from the right. Going back passes
            // -1, so it starts at x=-1200 and slides in from the left.
            panel.GetComponent<RectTransform>().localPosition = new Vector3(1200*direction, 0, 0);
            panel.GetComponent<RectTransform>().DOLocalMoveX(0, timePanelAnimation).SetEase(Ease.Linear);
        }
    }

    public void ShowPrevScreen()
    {
        // The previous screen slides in from the opposite side to a forward open.
        GameObject prevScreen = ScreenController.getInstance().PrevScreen();
        OpenPanel(prevScreen, -1);
    }

    // Dialog Panels
    public void ShowDialogPanel(GameObject dialog)
    {
        // Every dialog in the same container is hidden first, so only this one shows over the
        // background.
        DisableDialogPanels(dialog.transform.parent.gameObject);
        dialog.transform.parent.gameObject.SetActive(true);
        Background.SetActive(true);
        dialog.SetActive(true);
        dialog.transform.localScale = new Vector3(0, 0, 0);
        // The dialog pops in from zero scale after a 0.05 second delay.
        dialog.transform.DOScale(new Vector3(1f, 1f, 1f), timeDialogAnimation).SetDelay(0.05f);
    }

    public void ShowTutorialPanel(GameObject dialog)
    {
        DisableDialogPanels(dialog.transform.parent.gameObject);
        dialog.transform.parent.gameObject.SetActive(true);
        Background.SetActive(true);
        dialog.SetActive(true);
        // Tutorial panels slide in from the right instead of scaling.
        dialog.GetComponent<RectTransform>().localPosition = new Vector3(1200, 0, 0);
        dialog.GetComponent<RectTransform>().DOLocalMoveX(0, timeDialogAnimation).SetDelay(0.05f).SetEase(Ease.Linear);
    }

    public IEnumerator CreateDialog(string headerText, string bodyText, string okText, string cancelText, UnityAction okAction = null,
        UnityAction cancelAction = null, bool isModal = false)
    {
        // The dialog is activated, then one frame passes before its controller is read and shown.
        // A second frame passes before the texts are filled in.
        Dialog.SetActive(true);

        yield return null;

        var dialog = Dialog.GetComponent<DialogController>();

        ShowDialogPanel(Dialog);

        yield return null;

        dialog.HeaderText.text = headerText;
        dialog.BodyText.text = bodyText;
        dialog.ButtonOkText.text = okText;
        dialog.ButtonCancelText.text = cancelText;
        dialog.isModal = isModal;

        // A null or empty cancel text hides the cancel button, giving an OK-only dialog.
        if (cancelText == string.Empty || cancelText == null)
        {
            dialog.ButtonCancel.transform.gameObject.SetActive(false);
        }
        else
        {
            dialog.ButtonCancel.transform.gameObject.SetActive(true);
        }

        // The Dialog object is reused, so earlier calls' handlers are cleared before new ones are
        // added.
        dialog.ButtonOk.onClick.RemoveAllListeners();
        dialog.ButtonCancel.onClick.RemoveAllListeners();
        // On OK the dialog closes before okAction runs; on Cancel, cancelAction runs first and the
        // close follows.
        dialog.ButtonOk.onClick.AddListener(() => DisableDialogPanels(Dialog.transform.parent.gameObject));
        dialog.ButtonOk.onClick.AddListener(okAction == null
            ? () => DisableDialogPanels(Dialog.transform.parent.gameObject)
            : okAction);

        dialog.ButtonCancel.onClick.AddListener(cancelAction == null
            ? () => DisableDialogPanels(Dialog.transform.parent.gameObject)
            : cancelAction);
        dialog.ButtonCancel.onClick.AddListener(() => DisableDialogPanels(Dialog.transform.parent.gameObject));
    }

    public GameObject GetPanel(PanelType type)
    {
        // Returns the first panel whose name contains the enum name, in list order, or null if
        // none does.
        foreach (var p in GamePanels)
        {
            if (p.name.Contains(type.ToString()))
                return p;
        }
        return null;
    }

    public void DisablePanels()
    {
        foreach (var panel in GamePanels)
        {
            panel.SetActive(false);
        }
    }

    private bool _rateProcess;

    public void DisableDialogPanels(GameObject parent)
    {
        // Hides the container, the shared background and each direct child dialog.
        parent.SetActive(false);
        Background.SetActive(false);
        foreach (Transform child in parent.transform)
        {
            child.gameObject.SetActive(false);
        }
    }
    void ChangeColor(BubbleColor color)
    {
        // Sprites are matched by name to the enum, so BLUE needs sprites named BLUE. Single throws
        // on a missing or duplicate sprite.
        BackgroundCommon.GetComponent<Image>().sprite = BackgroundCommonColor.Single(s => s.name == color.ToString());
        BackgroundLobbi.GetComponent<Image>().sprite = BackgroundLobbiColor.Single(s => s.name == color.ToString());
        Sprite defaultImage = BubbleColorImage.Single(c => c.name == color.ToString());
        Sprite findedImage = BubbleFindedImage.Single(c => c.name == color.ToString());
        // Each bubble shows the found or default sprite according to its isFinded state.
        foreach (var cell in LevelManager.I._bubbles)
        {
            if (cell.isFinded)
            {
                cell.bubble.GetComponent<Image>().sprite = findedImage;
            }
            else
            {
                cell.bubble.GetComponent<Image>().sprite = defaultImage;
            }

            // Both sprites are stored on the bubble so that later state changes use the new color.
            cell.bubble.GetComponent<ChangeBubble>().FindedImage = findedImage;
            cell.bubble.GetComponent<ChangeBubble>().DefaultImage = defaultImage;
            Color c = new Color();
            // A color outside the four listed cases leaves c as the default Color, with every
            // component zero.
            switch (color)
            {
                case BubbleColor.BLUE:
                    c = blue;
                    break;
                case BubbleColor.GRAY:
                    c = gray;
                    break;
                case BubbleColor.PINK:
                    c = pink;
                    break;
                case BubbleColor.TURQUOISE:
                    c = turquoise;
                    break;
                default:
                    break;
            }
            cell.bubble.GetComponent<ChangeBubble>().text.color = c;
            cell.bubble.GetComponent<ChangeBubble>().ColorDefault = c;
        }
    }

    public void TestDialogCreator()
    {
        // Shows a fixed sample dialog with OK and Cancel buttons and no custom actions.
        StartCoroutine(I.CreateDialog("Test Dialog",
            "This is testing body text, test-test! This is testing body text, test-test!", "Ok", "Cancel"));
    }

    public void TestDialogCreator2()
    {
        // A null cancel text hides Cancel, leaving only OK.
        StartCoroutine(I.CreateDialog("Test Dialog",
            "This is testing body text, test-test!", "Ok", null));
    }

    private void OnDestroy()
    {
        // ColorProvider is a static singleton that outlives this object, so the handler is removed
        // here to stop it repainting a destroyed UI.
        ColorProvider.getInstance().OnColorChangeEvent -= ChangeColor;
    }
}
