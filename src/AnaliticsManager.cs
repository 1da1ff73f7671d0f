using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnaliticsManager : MonoBehaviour
{
    public static AnaliticsManager I { get; set; }
    private void Awake()
    {
        I = this;
    }

    public void LevelFinished(int categoryId, int LevelNumber)
    {
        // LevelFinished, CategoryFinished and UseHint send the same two keys, categoryId and
        // level_number, so only the event name tells them apart.
        string message = "level_finished";
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("categoryId", categoryId);
        values.Add("level_number", LevelNumber);
        AnalyticsEvent.Custom(message, values);
    }

    public void CategoryFinished(int categoryId, int LevelNumber)
    {
        string message = "category_finished";
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("categoryId", categoryId);
        values.Add("level_number", LevelNumber);
        AnalyticsEvent.Custom(message, values);
    }

    public void UseHint(int categoryId, int LevelNumber)
    {
        string message = "use_hint";
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("categoryId", categoryId);
        values.Add("level_number", LevelNumber);
        AnalyticsEvent.Custom(message, values);
    }

    /// <summary>
    /// Reports both the gems spent and the hints received in one event.
    /// </summary>
    public void ExchangeGemsToHints(int gems, int hint)
    {
        string message = "exchange_gems";
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("gems_count", gems);
        values.Add("hint_count", hint);
        AnalyticsEvent.Custom(message, values);
    }

    /// <summary>
    /// The purchase id is sent as a string alongside the number of hints it gave.
    /// </summary>
    public void BuyHint(string purchaseId, int count)
    {
        string message = "buy_hint";
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("purchase_id", purchaseId);
        values.Add("hint_count", count);
        AnalyticsEvent.Custom(message, values);
    }

    public void AdShow()
    {
        // Sends the event with no parameters.
        AnalyticsEvent.Custom("ad_show", null);
    }
}
