/// <summary>
/// The three difficulty grades a category can carry.
/// </summary>
public enum DifficultEnum
{
    Easy,
    Normal,
    Hard
}
