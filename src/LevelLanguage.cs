using System.Collections.Generic;

/// <summary>
/// The words of a level in one language.
/// </summary>
[System.Serializable]
public class LevelLanguage
{
    public LanguageEnum language;
    public List<string> words = new List<string>();
}
