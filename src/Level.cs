using System.Collections.Generic;

/// <summary>
/// A category level: number, state flags, hints used and per-language words.
/// </summary>
[System.Serializable]
public class Level
{
    public int categoryId;
    public int number;
    public bool isOpen;
    public bool isComplete;
    public int hintUse;
    public List<LevelLanguage> languages = new List<LevelLanguage>();
}
