/*
 * Builds the category list from the categories and levels text assets in Resources. Categories and
 * levels are parsed separately, each with one entry per non-empty line after the header. Every
 * level is then attached to the category whose id equals its categoryId, in file order, and a
 * level whose id matches no category is dropped. In both files language columns start at grid
 * index 2, after two leading columns.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class DbCsvParcer
{
    public static List<Category> ParceDB()
    {
        TextAsset categoriesFile = Resources.Load("categories") as TextAsset;
        TextAsset levelsFile = Resources.Load("levels") as TextAsset;

        List<Category> categories = ParceCategories(categoriesFile);
        List<Level> levels = ParceLevels(levelsFile);

        foreach (var categoty in categories)
        {
            List<Level> categoryLevels = levels.Where(l => l.categoryId == categoty.id).ToList();
            if (categoryLevels != null)
            {
                categoty.levels.AddRange(categoryLevels);
            }
        }

        return categories;
    }

    private static List<Category> ParceCategories(TextAsset csvFileCategories)
    {
        var fileData = CSVReader.SplitCsvGrid(csvFileCategories.text);
        var lines = csvFileCategories.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1);
        var categories = new List<Category>();

        foreach (var line in lines)
        {
            // The line is split on plain commas and fields[i] is paired with grid column i, so the
            // two only line up while no cell contains a comma; int.Parse throws on a non-numeric
            // id.
            var fields = line.Split(',');

            var category = new Category();
            category.id = int.Parse(fields[0]);
            category.difficult = DetectCategory(fields[1]);

            for (int i = 2; i <= fileData.GetUpperBound(0); i++)
            {
                CategoryLanguage languages = new CategoryLanguage();

                var language = fileData[i, 0];

                languages.language = DetectLanguage(language);
                // The id is appended to every name: a name Animals with id 3 becomes Animals 3.
                languages.name = fields[i] + " " + category.id;

                category.names.Add(languages);
            }
            categories.Add(category);
        }

        return categories;
    }

    private static List<Level> ParceLevels(TextAsset csvFileLevels)
    {
        var fileData = CSVReader.SplitCsvGrid(csvFileLevels.text);
        var lines = csvFileLevels.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1);

        var levels = new List<Level>();

        int levelI = 1;
        // The line text is not read; levelI counts lines from 1 and indexes the grid's second
        // dimension, where column 0 holds the category id and column 1 the level number.
        foreach (var line in lines)
        {
            var level = new Level();
            level.isOpen = false;
            level.isComplete = false;

            for (int i = 2; i <= fileData.GetUpperBound(0); i++)
            {
                LevelLanguage languages = new LevelLanguage();
                string language = fileData[i, 0];
                string stringLine = fileData[i, levelI];

                languages.language = DetectLanguage(language);
                languages.words = GetLevelWorlds(stringLine);
                level.languages.Add(languages);
            }
            
            // Both cells go through int.Parse, which throws on an empty or non-numeric value.
            level.categoryId = int.Parse(fileData[0, levelI]);
            level.number = int.Parse(fileData[1, levelI]);

            levelI++;
            levels.Add(level);
        }
        return levels;
    }

    private static DifficultEnum DetectCategory(string categoryDiff)
    {
        // Text that Enum.TryParse cannot read yields the enum's default value.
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
        // Matching is case-sensitive, and text that Enum.TryParse cannot read yields the enum's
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
    /// Each comma-separated piece loses its @, periods, quotes, semicolons, spaces and backslashes;
    /// empty pieces are kept.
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
