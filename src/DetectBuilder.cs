/// <summary>
/// Maps a step number to that step's builder. Steps 1 and 2 get their own tutorial or help
/// builders, and any other value, including 0 or a negative, falls through to the step-3 builder.
/// GetTutorialBuilder and GetHelpBuilder differ only in which family of builders they return.
/// </summary>
public class DetectBuilder
{

    public DetectBuilder() { }

    public static ITutorialBuilder GetTutorialBuilder(int step)
    {
        ITutorialBuilder builder;
        switch (step) {
            case (1):
                builder = new Step1_TutorialBuilder();
                break;
            case (2):
                builder = new Step2_TutorialBuilder();
                break;
            default:
                builder = new Step3_TutorialBuilder();
                break;
        }
        return builder;
    }

    public static ITutorialBuilder GetHelpBuilder(int step)
    {
        ITutorialBuilder builder;
        switch (step) {
            case (1):
                builder = new Step1_HelpBuilder();
                break;
            case (2):
                builder = new Step2_HelpBuilder();
                break;
            default:
                builder = new Step3_HelpBuilder();
                break;
        }
        return builder;
    }
}
