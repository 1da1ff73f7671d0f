using System.Collections.Generic;

/// <summary>
/// A daily quest: its day number and its daily levels.
/// </summary>
[System.Serializable]
public class DailyModel
{
    public int dayNumber;
    public List<LevelDaily> levels = new List<LevelDaily>();
}
