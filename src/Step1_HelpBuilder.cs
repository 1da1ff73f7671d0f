/// <summary>
/// Turns on the step-1 help objects for blocks 1 and 2 and the block-3 help object shared by all
/// steps.
/// </summary>
public class Step1_HelpBuilder : ITutorialBuilder
{
    public void BuiltBlock1()
    {
        TutorialManager.I.Step1_Block1_Help.SetActive(true);
    }

    public void BuiltBlock2()
    {
        TutorialManager.I.Step1_Block2_Help.SetActive(true);
    }

    public void BuiltBlock3()
    {
        TutorialManager.I.Block3_Help.SetActive(true);
    }
}
