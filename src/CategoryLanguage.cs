/// <summary>
/// One localized category name, paired with its language.
/// </summary>
[System.Serializable]
public class CategoryLanguage
{
    public LanguageEnum language;
    public string name;
}
