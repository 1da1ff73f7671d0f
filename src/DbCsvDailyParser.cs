/*
 * Loads the daily_quest text asset from Resources and turns it into a DailyModel with day number 0
 * and levels that are all closed, incomplete and with time 0. The CSV text is read twice:
 * CSVReader splits it into a grid for the cell values, and a plain split into lines only decides
 * how many levels there are. Levels are numbered from 1, and each takes one word list per
 * language.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class DbCsvDailyParser
{
    public static DailyModel ParceDailyDB()
    {
        TextAsset datafile = Resources.Load("daily_quest") as TextAsset;

        DailyModel model = new DailyModel();

        List<LevelDaily> levels = ParceLevels(datafile);
        model.dayNumber = 0;
        model.levels = levels;

        return model;
    }

    private static List<LevelDaily> ParceLevels(TextAsset csvFileLevels)
    {
        var fileData = CSVReader.SplitCsvGrid(csvFileLevels.text);
        // Each non-empty line after the header stands for one level; its text is never read, only
        // its position, which becomes the grid's second index.
        var lines = csvFileLevels.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1);

        var levels = new List<LevelDaily>();

        int levelNumber = 1;
        foreach (var line in lines)
        {
            var levelDaily = new LevelDaily();
            levelDaily.number = levelNumber;
            levelDaily.time = 0;
            levelDaily.isOpen = false;
            levelDaily.isComplete = false;

            // Every value of the grid's first index, from 0, is taken as a language: the entry at
            // second index 0 names it and the entry at second index levelNumber holds that level's
            // words.
            for (int i = 0; i <= fileData.GetUpperBound(0); i++)
            {
                LevelLanguage languages = new LevelLanguage();
                string language = fileData[i, 0];
                string stringLine = fileData[i, levelNumber];

                languages.language = DetectLanguage(language);
                languages.words = GetLevelWorlds(stringLine);
                levelDaily.languages.Add(languages);
            }

            levelNumber++;
            levels.Add(levelDaily);
        }
        return levels;
    }

    /// <summary>
    /// Unparsable text leaves the enum's default value, since Enum.TryParse sets it on failure.
    /// </summary>
    private static DifficultEnum DetectCategory(string categoryDiff)
    {
        DifficultEnum categoryEnu;
        if (Enum.TryParse(categoryDiff, out categoryEnu))
        {
            switch (categoryEnu)
            {
                case DifficultEnum.Easy:
                    categoryEnu = DifficultEnum.Easy;
                    break;
                case DifficultEnum.Normal:
                    categoryEnu = DifficultEnum.Normal;
                    break;
                case DifficultEnum.Hard:
                    categoryEnu = DifficultEnum.Hard;
                    break;
            }
        }

        return categoryEnu;
    }

    private static LanguageEnum DetectLanguage(string language)
    {
        // Enum.TryParse matches case-sensitively here; text it cannot read yields the enum's
        // default value.
        LanguageEnum languageEnu;
        if (Enum.TryParse(language, out languageEnu))
        {
            switch (languageEnu)
            {
                case LanguageEnum.English:
                    languageEnu = LanguageEnum.English;
                    break;
                case LanguageEnum.French:
                    languageEnu = LanguageEnum.French;
                    break;
                case LanguageEnum.German:
                    languageEnu = LanguageEnum.German;
                    break;
                case LanguageEnum.Russian:
                    languageEnu = LanguageEnum.Russian;
                    break;
                case LanguageEnum.Spanish:
                    languageEnu = LanguageEnum.Spanish;
                    break;
            }
        }

        return languageEnu;
    }

    /// <summary>
    /// Splits a cell on commas and strips @, periods, double and single quotes, semicolons, spaces
    /// and backslashes from each piece, so a cell reading cat, dog yields cat and dog; empty pieces
    /// stay in the list.
    /// </summary>
    private static List<string> GetLevelWorlds(string stringline)
    {
        var words = new List<string>();
        string[] levelWords = stringline.Split(',');

        for (int wordI = 0; wordI < levelWords.Length; wordI++)
        {
            string resultWord = Regex.Replace(levelWords[wordI], @"[@\.\"";' \\]", string.Empty);
            words.Add(resultWord);
        }
        
        return words;
    }
}
