/*
 * Appends a plural-form suffix to a localization key: a count of 1 gives _single, 2 to 4 give
 * _plural, and anything else gives _plural_max. For Russian, counts above 20 are first reduced;
 * e.g. 121 becomes 21 and then 1, giving _single.
 */
using UnityEngine;

public class TextUtil
{
    public TextUtil()
    {
    }

    public static string GetString(string keyPart, int count)
    {
        string result;

        if (count > 20) {
            if (LocalizationManager.Localization == SystemLanguage.Russian.ToString()) {
                if (count > 100) {
                    count = count % 100;
                }

                if (count < 100 && count > 20) {
                    count = count % 10;
                }
            }
        }

        if (count == 1) {
            result = "_single";
        } else if (count > 1 && count < 5) {
            result = "_plural";
        } else {
            result = "_plural_max";
        }
        return LocalizationManager.GetTextByKey(keyPart + result);
    }
}
