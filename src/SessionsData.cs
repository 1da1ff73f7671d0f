/*
 * Serializable data types for promo deals, their stored per-user state and play sessions. Promo,
 * Deals, Requirements and its two nested types mirror the JSON that PromoInfoSetter reads with
 * JsonUtility, which maps fields by name, so field names must match the response keys.
 * PromoItemModel is the saved copy of a deal plus its timing and status flags. SessionInfo records
 * one play session, and SessionsData is the asset that keeps the list of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class PromoItemModel
{
    public int id;
    public string purchaseId;
    public string screenName;

    public int defaultValue;
    public int additionalValue;

    public bool isActive;
    public bool isBought;
    public bool isExpired;
    public bool isActivePurchase;

    /// <summary>
    /// Copied from the deal's duration; added to timeStart to give timeEnd when a single deal is
    /// refreshed.
    /// </summary>
    public long delayPromo;

    public long timeStart;
    public long timeEnd;

    //MainCondition requirement
    public RequirementsCommonSale requirementsCommon;

    //MinorCondition requirement;
    public RequirementsPrize requirementsPrize;

}

[System.Serializable]
public class PromoItemHolder
{
    public int LevelsComplete =0;

    public int DayСontinuousSequence=0;

    public long LastEnterToGame =0;

    /// <summary>
    /// Replaced by a copy ordered by id after each full promo refresh.
    /// </summary>
    public List<PromoItemModel> models = new List<PromoItemModel>();
}

[System.Serializable]
public class Promo
{
    public Deals[] Deals;
    public Purchases[] Purchases;
}

[System.Serializable]
public class Deals
{
    public int id;
    public string purchaseId;
    public string name;
    public long duration;
    public string benefitType;

    public int defaultValue;
    public int additionalValue;

    public bool isActive;
    public bool isExpired;
    public bool isBought;
    public long startedAt;
    public Requirements requirements;
}


[System.Serializable]
public class Purchases
{

}

[System.Serializable]
public class Requirements
{
    /// <summary>
    /// Field names match the nested keys RequirementsCommonSale and RequirementsPrize that
    /// JsonUtility reads from each deal.
    /// </summary>
    public RequirementsCommonSale RequirementsCommonSale;
    public RequirementsPrize RequirementsPrize;
}

[System.Serializable]
public class RequirementsCommonSale
{
    public int id;
    public bool isTutorialEnd;
    public long[] promoIdBuyBefore;
    public long[] promoIdCompleteBefore;
    public long[] promoIdNotCompleteBefore;
    public long[] promoIdOneOfCompleteBefore; public int necessaryСompleteLevels;
    public int enterToGameLastHours;
}

[System.Serializable]
public class RequirementsPrize
{
    public int id;
    public bool userCancelFirstDisplay;
    public int necessaryСompleteLevels;
    public int ifCancelFirstDisplayShowAfterLevelsComplete;
}

[System.Serializable]
public class SessionInfo
{
    public int id;
    public int clientVersion;
    public string deviceInfo;
    public string osInfo;//operating system name and version
    public long sessionStartDate;
    public int sessionDuration; //In seconds
    public string timeZoneUTC;

    public int balanceGems;
    public int balanceHint;

    public int adWatch;
    public int categoriesCompleted;
    public int levelsCompleted;
    public int hintsUsed;
    public int hintsAddAfterExchange; //Additional hints got by exchange
    public List<string> purchasesId = new List<string>();
    public List<string> purchasesToken = new List<string>();
    public List<int> purchasesAddHints = new List<int>(); //Hints add after bought 
    public bool IsFinished;
    public bool IsSended;

    /// <summary>
    /// Starts the duration at 1 second and records the current gem and hint balances from GameDB,
    /// so DataManager.I must exist when a session is created.
    /// </summary>
    public SessionInfo(int sessionId)
    {
        id = sessionId;
        sessionDuration = 1;
        balanceGems = DataManager.I.GameDB.Gems;
        balanceHint = DataManager.I.GameDB.Hints;
    }

}



[System.Serializable]
[CreateAssetMenu(fileName = "SessionsDB", menuName = "Renrinix/Create SessionsData")]
public class SessionsData : ScriptableObject
{
    [Header("Sessions Info")]
    [SerializeField]
    public List<SessionInfo> AllSessionsInfo; //Collect all new session info to management
    [SerializeField]
    public int LastSessionId; // For compare sessions to increase sum of open, completed levels...
}
