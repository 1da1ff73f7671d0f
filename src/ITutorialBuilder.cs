/// <summary>
/// Builds the tutorial's three blocks, with one method per block.
/// </summary>
public interface ITutorialBuilder
{
    void BuiltBlock1();
    void BuiltBlock2();
    void BuiltBlock3();
}
