/*
 * Runs the first-launch tutorial and the help walkthrough by starting TutorialController
 * coroutines and showing UiManager's tutorial window. IsTutorialActive is set by ShowGameTutorial
 * or ShowHelpTutorial and cleared by CloseTutorial; TouchManager ignores touches in between. The
 * game tutorial also hides the dialog backgrounds, panels, gems and back button. CloseTutorialType
 * undoes this, marks the tutorial as passed and opens the categories panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager I;

    [Header("Tutorial Step 1")]
    public GameObject Step1_Block1_Tutorial;
    public GameObject Step1_Block2_Tutorial;

    [Header("Tutorial Step 2")]
    public GameObject Step2_Block1_Tutorial;
    public GameObject Step2_Block2_Tutorial;

    [Header("Tutorial Step 3")]
    public GameObject Step3_Block1_Tutorial;
    public GameObject Step3_Block2_Tutorial;

    [Header("Tutorial Block 3")]
    public GameObject Block3_Tutorial;

    [Header("Help Step 1")]
    [Space(10)]
    [Header("")]
    public GameObject Step1_Block1_Help;
    public GameObject Step1_Block2_Help;

    [Header("Help Step 2")]
    public GameObject Step2_Block1_Help;
    public GameObject Step2_Block2_Help;

    [Header("Help Step 3")]
    public GameObject Step3_Block1_Help;
    public GameObject Step3_Block2_Help;

    [Header("Help Block 3")]
    public GameObject Block3_Help;

    [Space(10)]
    [Header("ListObjects GO")]
    public List<GameObject> Letters_Step3_help;
    public List<GameObject> DotIndicators;

    [Header("Hint count GO")]
    public TextMeshProUGUI HintCountText;

    [Header("Tutorial GO")]
    public GameObject TutorialPanel;
    public GameObject TutorialContainer;

    [Header("Hand anim")]
    public GameObject Hand;

    [Header("Coordinate helper")]
    public GameObject CoordinateHelper;

    [Header("Line renderer")]
    public LineRenderer LineRenderer;

    [HideInInspector]
    public bool IsTutorialActive;

    TutorialController tutorialController;
    Coroutine coroutine;

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        // Shows the saved hint count once at start; this class does not refresh it later.
        HintCountText.text = DataManager.I.GameDB.Hints.ToString();
    }

    public void ShowGameTutorial()
    {
        IsTutorialActive = true;
        ClearTutorialPanel();

        SetDialogBackgroundEnabled(false);
        UiManager.I.DisablePanels();
        UiManager.I.Gems.SetActive(false);
        UiManager.I.BackButton.SetActive(false);


        tutorialController = new TutorialController();

        NextTutorialStep();
    }

    public void ShowHelpTutorial()
    {
        IsTutorialActive = true;
        ClearTutorialPanel();

        SetDialogBackgroundEnabled(true);
        tutorialController = new TutorialController();

        NextHelpStep();
    }

    public void NextTutorialStep()
    {
        ClearTutorialPanel();
        UiManager.I.ShowTutorialPanel(UiManager.I.TutorialWindow);
        // The coroutine handle is kept so that CloseTutorial can stop it.
        coroutine = StartCoroutine(tutorialController.NextTutorialStep());
    }

    public void NextHelpStep()
    {
        ClearTutorialPanel();
        UiManager.I.ShowTutorialPanel(UiManager.I.TutorialWindow);
        coroutine = StartCoroutine(tutorialController.NextHelpStep());
    }

    public void CloseTutorialType()
    {
        IsTutorialActive = false;
        CloseTutorial();
        // The tutorial is saved as passed only when it ends through CloseTutorialType;
        // CloseTutorial alone does not set this.
        DataManager.I.GameDB.IsTutorialPassed = true;
        DataManager.I.SaveData();

        // Single requires exactly one panel named CategoriesPanel in GamePanels and throws
        // otherwise.
        GameObject categoryPanel = UiManager.I.GamePanels.Single((p) => p.name == "CategoriesPanel");
        UiManager.I.OpenPanel(categoryPanel);
        UiManager.I.Gems.SetActive(true);
        UiManager.I.BackButton.SetActive(true);
    }

    public void CloseTutorial()
    {
        IsTutorialActive = false;

        Hand.SetActive(false);
        LineRenderer.gameObject.SetActive(false);
        if(tutorialController != null)
        {
            tutorialController.ClearData();
        }

        UiManager.I.DisableDialogPanels(UiManager.I.TutorialWindow.transform.parent.gameObject);
        // Backgrounds are switched back on because ShowGameTutorial switched them off.
        SetDialogBackgroundEnabled(true);

        StopCoroutine(coroutine);
    }

    private void ClearTutorialPanel()
    {
        // Hides every child of the container, so each step starts from an empty panel.
        foreach (Transform tutorialElement in TutorialContainer.transform)
        {
            tutorialElement.gameObject.SetActive(false);
        }

    }

    private void SetDialogBackgroundEnabled(bool flag)
    {
        UiManager.I.DialogPanel.GetComponent<Image>().enabled = flag;
        UiManager.I.Background.GetComponent<Image>().enabled = flag;
    }
}
