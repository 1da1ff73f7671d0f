using System.Collections.Generic;

/// <summary>
/// A level category: its difficulty, open and complete flags, localized names and levels.
/// </summary>
[System.Serializable]
public class Category
{
    public int id;
    public DifficultEnum difficult;
    public bool isOpen;
    public bool isComplete;
    public List<CategoryLanguage> names = new List<CategoryLanguage>();
    public List<Level> levels = new List<Level>();
}
