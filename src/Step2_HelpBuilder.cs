/// <summary>
/// Turns on the step-2 help objects for blocks 1 and 2 and the block-3 help object shared by all
/// steps.
/// </summary>
public class Step2_HelpBuilder : ITutorialBuilder
{
    public void BuiltBlock1()
    {
        TutorialManager.I.Step2_Block1_Help.SetActive(true);
    }

    public void BuiltBlock2()
    {
        TutorialManager.I.Step2_Block2_Help.SetActive(true);
    }

    public void BuiltBlock3()
    {
        TutorialManager.I.Block3_Help.SetActive(true);
    }
}
