/*
 * Steps through a three-step tutorial or help sequence. Each call to NextTutorialStep or
 * NextHelpStep advances a shared counter, gets the matching builder from DetectBuilder, turns on
 * that step's blocks and updates the progress dots. On the third step it waits for the dialog
 * animation, then loops a hand over four letter positions while a line renderer joins them. A call
 * past the last step closes the tutorial instead. Both coroutines share currentStep, so mixing
 * them advances the same count.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController
{
    private const int STEP_COUNT = 3;

    private int currentStep = 0;
    private ITutorialBuilder builder;
    private Sequence mySequence;
    private float animationDuration = 1f;

    public TutorialController()
    {
    }

    /// <summary>
    /// After the last step the tutorial is closed and no further step is built.
    /// </summary>
    public IEnumerator NextTutorialStep()
    {
        // Starting from 0, the first call builds step 1 and the fourth call closes.
        ++currentStep;

        if (currentStep == 0 || currentStep > STEP_COUNT) {
            CloseTutorialType();
            yield break;
        }

        builder = DetectBuilder.GetTutorialBuilder(currentStep);
        Built();
        // The two frame waits come before the step-3 animation reads letter positions, giving the
        // newly enabled blocks time to update.
        yield return null;
        yield return null;

        if (currentStep == STEP_COUNT) {
            yield return new WaitForSeconds(UiManager.I.timeDialogAnimation);
            Animate_Step3();
        }
    }

    public IEnumerator NextHelpStep()
    {
        ++currentStep;

        if (currentStep == 0 || currentStep > STEP_COUNT) {
            CloseTutorial();
            yield break;
        }

        builder = DetectBuilder.GetHelpBuilder(currentStep);
        Built();
        yield return null;
        yield return null;

        if (currentStep == STEP_COUNT) {
            yield return new WaitForSeconds(UiManager.I.timeDialogAnimation);
            Animate_Step3();
        }
    }

    /// <summary>
    /// Stops the looping hand sequence and puts the coordinate helper back at its parent's origin.
    /// </summary>
    public void ClearData()
    {
        mySequence.Kill();
        TutorialManager.I.CoordinateHelper.transform.localPosition = Vector2.zero;
    }

    private void Built()
    {
        builder.BuiltBlock1();
        builder.BuiltBlock2();
        builder.BuiltBlock3();

        SetProgress(currentStep);
    }

    #region Animation_Tutorial_Step_3
    private void Animate_Step3()
    {
        List<Vector3> Points = new List<Vector3>();
        var helper = TutorialManager.I.CoordinateHelper;

        foreach (var el in TutorialManager.I.Letters_Step3_help) {
            // Parenting the helper to a letter and zeroing its local position puts it on that
            // letter. SetParent keeps the world position by default, so reparenting to DialogPanel
            // yields that letter's position in panel space.
            helper.transform.SetParent(el.transform);
            helper.transform.localPosition = Vector3.zero;
            helper.transform.SetParent(UiManager.I.DialogPanel.transform);
            // Example: a local position of (200, 100) with a scale x of 2 gives the point (100,
            // 50).
            Vector3 newPos = helper.transform.localPosition / helper.transform.localScale.x;
            Points.Add(newPos);
        }

        Canvas.ForceUpdateCanvases();

        AnimateHand(Points);
        DrawLines(Points);

        // The helper is returned under TutorialPanel once every point has been measured.
        helper.transform.SetParent(TutorialManager.I.TutorialPanel.transform);
    }

    private void AnimateHand(List<Vector3> Points)
    {
        GameObject hand = TutorialManager.I.Hand;

        // Needs at least four points, since indices 0 to 3 are used.
        hand.transform.localPosition = Points[0];
        hand.SetActive(true);

        hand.GetComponent<Image>().color = new Color(255, 255, 255, 0);
        // Fades the hand in over half of animationDuration.
        hand.GetComponent<Image>().DOFade(1, animationDuration / 2f);
        mySequence = DOTween.Sequence();
        // After an initial delay of animationDuration, the hand snaps to the first point, then
        // moves to the second, third and fourth, taking animationDuration for each move.
        // SetLoops(-1) repeats this until ClearData kills the sequence.
        mySequence
        .Append(hand.GetComponent<RectTransform>().DOLocalMove(new Vector3(Points[0].x, Points[0].y), 0f))
        .SetDelay(animationDuration)
        .Append(hand.GetComponent<RectTransform>().DOLocalMove(new Vector3(Points[1].x, Points[1].y), animationDuration))
        .Append(hand.GetComponent<RectTransform>().DOLocalMove(new Vector3(Points[2].x, Points[2].y), animationDuration))
        .Append(hand.GetComponent<RectTransform>().DOLocalMove(new Vector3(Points[3].x, Points[3].y), animationDuration))
        .PrependInterval(0)
        .SetLoops(-1);
    }
    #endregion

    /// <summary>
    /// Only the dot at index step - 1 shows its selected image; e.g. step 2 selects the second dot.
    /// </summary>
    private void SetProgress(int step)
    {
        if (step == 0 || step > STEP_COUNT) {
            return;
        }

        for (int i = 0; i < TutorialManager.I.DotIndicators.Count; ++i) {
            TutorialManager.I.DotIndicators[i].GetComponent<ProgressController>().SetVisibility((i + 1) == step);
        }
    }

    private void DrawLines(List<Vector3> Points)
    {
        var lineRend = TutorialManager.I.LineRenderer;

        // The line uses the same panel-space points the hand travels through.
        lineRend.positionCount = Points.Count;
        lineRend.SetPositions(Points.ToArray());

        TutorialManager.I.LineRenderer.gameObject.SetActive(true);
    }

    private void CloseTutorial()
    {
        TutorialManager.I.CloseTutorial();
    }
    private void CloseTutorialType()
    {
        TutorialManager.I.CloseTutorialType();
    }
}
