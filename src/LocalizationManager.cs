using UnityEngine;

/// <summary>
/// Texts by key for the current language, from the bundled "localization" table (a key column,
/// then one column per language named as in LanguageEnum).
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager I { get; set; }

    public delegate void ChangeLocalization();
    public static event ChangeLocalization OnChangeLocalization;

    /// <summary>
    /// Clips whose names end with "_" and a language name, e.g. "Level done_French".
    /// </summary>
    public AudioClipsDB LocalizedClips;

    private static string _localization = LanguageEnum.English.ToString();
    private static string[,] _table;

    /// <summary>
    /// A LanguageEnum name; setting it raises OnChangeLocalization.
    /// </summary>
    public static string Localization
    {
        get { return _localization; }
        set
        {
            _localization = value;
            if (OnChangeLocalization != null)
                OnChangeLocalization();
        }
    }

    private void Awake()
    {
        I = this;
    }

    /// <summary>
    /// A missing key or language gives the key itself.
    /// </summary>
    public static string GetTextByKey(string key)
    {
        if (_table == null)
            _table = CSVReader.SplitCsvGrid((Resources.Load("localization") as TextAsset).text);

        for (int column = 1; column <= _table.GetUpperBound(0); column++)
        {
            if (_table[column, 0] != _localization)
                continue;
            for (int row = 1; row <= _table.GetUpperBound(1); row++)
            {
                if (_table[0, row] == key)
                    return _table[column, row];
            }
        }
        return key;
    }

    public AudioClip GetAudioClip(string audioName)
    {
        if (LocalizedClips == null)
            return null;
        return LocalizedClips.AllClips.Find(c => c.name == audioName + "_" + _localization);
    }
}
