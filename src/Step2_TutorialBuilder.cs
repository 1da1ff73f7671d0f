/// <summary>
/// Shows one tutorial object per built block: step 2's own objects for blocks 1 and 2, and the
/// shared Block3_Tutorial for block 3.
/// </summary>
public class Step2_TutorialBuilder : ITutorialBuilder
{
    public void BuiltBlock1()
    {
        TutorialManager.I.Step2_Block1_Tutorial.SetActive(true);
    }

    public void BuiltBlock2()
    {
        TutorialManager.I.Step2_Block2_Tutorial.SetActive(true);
    }

    public void BuiltBlock3()
    {
        TutorialManager.I.Block3_Tutorial.SetActive(true);
    }
}
