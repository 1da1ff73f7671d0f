using System.Collections.Generic;

/// <summary>
/// Everything the game saves, kept by DataManager as one JSON string.
/// </summary>
[System.Serializable]
public class GameDB
{
    public int DB_VERSION;
    public int Gems;
    public int Hints;
    public int VideoReward;
    public int LevelComleteReward;
    public int HintCoast;
    public int RateApp;
    public float EffectsVolume;
    public float MusicVolume;
    public bool IsTutorialPassed;
    public LanguageEnum Language;
    public BubbleColor color;
    public string ServerToken = string.Empty;
    /// <summary>
    /// When ServerToken expires, in seconds since the Unix epoch (UTC).
    /// </summary>
    public long ServerTokenExpires;
    public List<Category> AllLevelsInfo = new List<Category>();
    public DailyModel DailyQuest = new DailyModel();
    public List<BankItem> BankItems = new List<BankItem>();
    public List<BankItem> ActiveBankItems = new List<BankItem>();
    public PromoItemHolder UserPromoHolder = new PromoItemHolder();
    public Promo Promo = new Promo();
}
