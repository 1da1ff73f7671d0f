/// <summary>
/// Names equal SystemLanguage names; English comes first so an unknown name falls back to it.
/// </summary>
public enum LanguageEnum
{
    English,
    French,
    German,
    Russian,
    Spanish
}
