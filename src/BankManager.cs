/*
 * Builds the shop screen from the saved active bank items, shows the gem balance and the localized
 * video reward text, and runs a once-per-second countdown. InitBank clears the offer objects and
 * fills each offer slot from the item at the same index. BuyHints checks the connection and then
 * passes the slot's product id to the purchase manager. AddGems changes and saves the stored
 * balance. Update treats Timer, TimeLimit and BankItemTimer as one countdown: it rewrites the text
 * until the limit passes, then hides the item and drops Timer.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BankManager : MonoBehaviour
{
    public static BankManager I { get; set; }
    public static int COUTN_ACTIVE_PRODUCT = 5;

    [Header("Gems count")]
    public TextMeshProUGUI TextGemsCount;
    [Header("Reward text")]
    public TextMeshProUGUI RewardVideoText;

    [Header("Bank offers")]
    public List<GameObject> Offers;

    [Header("Bank offers")]
    public TextMeshProUGUI TextCountFreeGems;


    [HideInInspector]
    public TextMeshProUGUI Timer;
    [HideInInspector]
    public GameObject BankItemTimer;
    [HideInInspector]
    public double TimeLimit;

    private float elapsed;

    private string _bestPrice = "BestPrice";
    private string _bestValue = "BestValue";
    private string _limitedTimeOffer = "LimitedTimeOffer";
    private string _sale = "Sale";

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {

        InitBank();
        this.TextGemsCount.text = DataManager.I.GameDB.Gems.ToString();
        // Subscribing here lets a language change rewrite the reward text; OnDestroy removes the
        // handler so a destroyed bank is not called.
        LocalizationManager.OnChangeLocalization += SetRewardText;

    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= 1f)
        {
            // The remainder keeps the overshoot, so 1.03 seconds leaves 0.03 and the ticks do not
            // drift later each second.
            elapsed = elapsed % 1f;
            if (gameObject.activeSelf && Timer != null)
            {
                if (TimeUtil.CheckIfTimeNotOver(TimeLimit))
                {
                    Timer.text = TimeUtil.GetTimeLeftString(TimeLimit);
                }
                else
                {
                    BankUtil.HideOldHintCount(BankItemTimer);
                    // Clearing Timer stops all further ticks until a new Timer is assigned.
                    Timer = null;
                }
            }
        }
    }

    /// <summary>
    /// Init all bank items
    /// </summary>
    public void InitBank()
    {
        SetRewardText();
        BankUtil.ClearBankItems(Offers);
        List<BankItem> items = DataManager.I.GameDB.ActiveBankItems;
        // The loop reads items[i] for every slot, so with fewer items than slots (say 4 for 5
        // offers) it returns and leaves every slot cleared; extra items past the slot count are
        // ignored.
        if (items.Count < Offers.Count)
        {
            return;
        }
        for (int i = 0; i < Offers.Count; i++)
        {
            BankItemMono item = Offers[i].GetComponent<BankItemMono>();
            BankItemConverter.ConvertToItemMono(item, items[i]);
            BankUtil.InitBankItem(item, Offers[i]);
        }
    }

    /// <summary>
    /// When user click to Buy hint button
    /// </summary>
    /// <param name="gameItem"></param>
    public void BuyHints(GameObject gameItem)
    {
        // No purchase is started while offline; the player only sees the error dialog.
        if (!ConnectionListener.I.CheckConnection())
        {
            DialogHelper.I.NoConnectionErrorDialog();
            return;
        }
        BankItemMono item = gameItem.GetComponent<BankItemMono>();
        PurchaseManager.I.BuyConsumable(item.ProductId);
    }

    /// <summary>
    /// Add hints to player
    /// </summary>
    /// <param name="hint"></param>
    public void AddHints(int hint)
    {
        HintManager.I.Addhint(hint);
    }

    /// <summary>
    /// Add gems to player
    /// </summary>
    /// <param name="gems"></param>
    public void AddGems(int gems)
    {
        // The new balance is saved at once, before the label is refreshed.
        DataManager.I.GameDB.Gems += gems;
        DataManager.I.SaveData();
        this.TextGemsCount.text = DataManager.I.GameDB.Gems.ToString();
    }

    private void SetRewardText()
    {
        this.RewardVideoText.text = string.Format(LocalizationManager.GetTextByKey("bank_get_gems"), DataManager.I.GameDB.VideoReward);
    }

    private void OnDestroy()
    {
        LocalizationManager.OnChangeLocalization -= SetRewardText;
    }
}
