/*
 * Stores the whole GameDB as JSON under one PlayerPrefs key; Awake loads it before refreshing the
 * database.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    private static string KEY = "PlayerDataToJson";
    public static DataManager I { get; set; }
    public GameDB GameDB;

    public readonly object LevelsInfoDB;

    private void Awake()
    {
        I = this;
        LoadData();
        InitDB.GetIntstance().RefreshDB();
    }

    public void SaveData()
    {
        string jsonDB = JsonUtility.ToJson(GameDB);
        PlayerPrefs.SetString(KEY, jsonDB);
    }

    public void LoadData()
    {
        string jsonDB = PlayerPrefs.GetString(KEY);
        // Only fields present in the saved JSON are overwritten; the others keep their serialized
        // values.
        JsonUtility.FromJsonOverwrite(jsonDB, GameDB);
    }
}
