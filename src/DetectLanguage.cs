/*
 * Maps a Unity SystemLanguage name to the game's five supported languages, with English as the
 * fallback.
 */
using UnityEngine;

public class DetectLanguage {
    public static LanguageEnum ConvertStringToLanguage(string value)
    {
        LanguageEnum language = LanguageEnum.English;

        // The comparison is exact and case-sensitive, so "Russian" maps to Russian while "Italian"
        // or "russian" falls back to English. A null value throws.
        if (value.Equals(UnityEngine.SystemLanguage.English.ToString())) {
            language = LanguageEnum.English;
        }
        else if (value.Equals(UnityEngine.SystemLanguage.Russian.ToString())) {
            language = LanguageEnum.Russian;
        }
        else if (value.Equals(UnityEngine.SystemLanguage.Spanish.ToString())) {
            language = LanguageEnum.Spanish;
        }
        else if (value.Equals(UnityEngine.SystemLanguage.German.ToString())) {
            language = LanguageEnum.German;
        }
        else if (value.Equals(UnityEngine.SystemLanguage.French.ToString())) {
            language = LanguageEnum.French;
        }

        return language;
    }
}
