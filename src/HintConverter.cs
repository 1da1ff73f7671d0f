using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HintConverter : MonoBehaviour
{
    /// <summary>
    /// Public static field set in Awake; HintListener calls the panel through it.
    /// </summary>
    public static HintConverter I;

    [Header("GameObjects")]
    public GameObject BuyGems;
    public GameObject WatchAd;

    [Header("Buttons")]
    public Button Cancel;

    [Header("Texts")]
    public TextMeshProUGUI TextGems;
    public TextMeshProUGUI TextGemsInRightSide;
    public TextMeshProUGUI TextAddHints;
    public TextMeshProUGUI TextHintCoast;
    public TextMeshProUGUI TextGetHint;

    private int gems;
    private int hints;
    private int addHints;
    private int hintCoast;
    private int hintCoastReward;

    private bool initBeforeShowing = false;

    private void Awake()
    {
        I = this;
    }

    void Start()
    {
        // The video reward text is set only once, at Start, unlike the values that Init refreshes.
        hintCoastReward = DataManager.I.GameDB.VideoReward;
        TextHintCoast.text = hintCoastReward.ToString();
        Init();
    }

    void Update()
    {
        if(gameObject.activeSelf)
        {
            // The flag makes Init run once per showing. CloseDialog clears it, so the next showing
            // refreshes again.
            if(initBeforeShowing == false)
            {
                Init();
                initBeforeShowing = true;
            }
        }
        else
        {
            if(initBeforeShowing == true)
                initBeforeShowing = false;
        }
    }

    public void Init()
    {
        gems = DataManager.I.GameDB.Gems;
        hints = DataManager.I.GameDB.Hints;
        hintCoast = DataManager.I.GameDB.HintCoast;

        TextGems.text = gems.ToString();

        // A cost of zero stops here, before the division. Only the gem count is refreshed, and the
        // other texts and buttons keep their previous state.
        if(hintCoast == 0)
            return;

        // Integer division drops the remainder. For example, 25 gems at a cost of 10 give 2 hints.
        addHints = gems / hintCoast;
        bool atLeastOne = addHints < 1 ? false : true;

        TextGemsInRightSide.text = TextUtil.GetString("dialog_exchange_text_gems", gems);

        if(atLeastOne)
        {
            var textHave = LocalizationManager.GetTextByKey("dialog_exchange_text_have_hint");
            var hint = TextUtil.GetString("dialog_exchange_text_hint", addHints);
            TextAddHints.text = string.Format(textHave, "\n", addHints, hint);

            // Uses the singular button text for exactly one hint and the plural text for two or
            // more.
            if (addHints < 2)
            {
                TextGetHint.text = LocalizationManager.GetTextByKey("dialog_exchange_text_button");
            }
            else
            {
                TextGetHint.text = LocalizationManager.GetTextByKey("dialog_exchange_text_button_plural");
            }
        }
        else
        {
            var textNotEnoughBank = LocalizationManager.GetTextByKey("exchange_hint");
            TextAddHints.text = textNotEnoughBank;
        }

        // Exactly one of the two options is shown: buying when at least one hint is affordable,
        // and the ad when none is.
        BuyGems.SetActive(atLeastOne);
        WatchAd.SetActive(!atLeastOne);

    }

    /// <summary>
    /// Uses the gems and hintCoast values cached by the last Init, so Init must have run first.
    /// </summary>
    public void BuyHints()
    {
        if (hintCoast == 0)
            return;

        var addHints = gems / hintCoast;
        HintManager.I.Addhint(addHints);
        // Removes only the gems that were spent. For 25 gems at a cost of 10, it removes 20 and
        // leaves 5.
        BankManager.I.AddGems(-1 * addHints * hintCoast);

        new SessionChange().HintExchange(addHints, addHints * hintCoast);

        // Passes the gem balance from before the exchange.
        AnaliticsManager.I.ExchangeGemsToHints(gems, addHints);

        Init();
    }

    public void WatchAdvertise()
    {
        if(!AdManager.I.IsAdLoad())
        {
            // When no ad is loaded, shows the error dialog. Its callback reopens the DialogBuyHint
            // panel.
            DialogHelper.I.NoAdErrorDialog(CreateDialog);
            return;
        }

        AdManager.I.ShowRewardedVideo();
    }

    public void CloseDialog()
    {
        // Hides both the parent and this object, and clears the flag so the next showing runs Init
        // again.
        gameObject.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
        initBeforeShowing = false;
    }

    void CreateDialog()
    {
        UiManager.I.ShowDialogPanel(UiManager.I.DialogBuyHint);
    }
}
