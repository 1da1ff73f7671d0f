using System.Collections.Generic;

/// <summary>
/// One day of the daily quest; time is the Unix second of its first start, 0 until then.
/// </summary>
[System.Serializable]
public class LevelDaily
{
    public int number;
    public double time;
    public bool isOpen;
    public bool isComplete;
    public int hintUse;
    public List<LevelLanguage> languages = new List<LevelLanguage>();
}
