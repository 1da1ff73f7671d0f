/// <summary>
/// Matched against panel names by UiManager.GetPanel.
/// </summary>
public enum PanelType
{
    LevelsPanel,
    GamePanel,
    LevelCompletePanel,
    BankPanel
}
