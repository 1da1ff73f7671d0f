/*
 * Fetches bank product settings and promo deals from the game server and merges them into the
 * saved GameDB. Update polls for both. It requests the deal list on every hundredth frame until
 * one fetch succeeds. On each frame it starts a bank product request when a token is available,
 * none is running and none has succeeded yet. Successful responses update the stored bank items
 * and promo models in place, reorder them and save through DataManager. RefreshPromoItem starts a
 * single deal's timer and merges the returned deal the same way.
 */
using Firebase.Auth;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;

public class PromoInfoSetter : MonoBehaviour
{
    public static PromoInfoSetter I { get; set; }

    private void Awake()
    {
        I = this;
    }

    private string URL_PROMO = "https://api.cyretra.example/wordBubbles/deal/get-list";
    private string URL_PROMO_START = "https://api.cyretra.example/wordBubbles/deal/start-timer";

    /// <summary>
    /// Bearer token used by all three requests; Update copies it from AuthManager, and
    /// RefreshPromoItem takes the saved ServerToken.
    /// </summary>
    private string _backToken;
    /// <summary>
    /// Set after one successful bank product fetch; from then on Update starts no more.
    /// </summary>
    private bool _isDataRefresh;
    /// <summary>
    /// True while a bank request is in flight, so Update does not start a second one.
    /// </summary>
    private bool _isDataRequestInProcess;

    private const string URL_BANK_PRODUCTS = "https://api.cyretra.example/wordBubbles/bank-product/get-list";

    /// <summary>
    /// Frame interval for the promo list request.
    /// </summary>
    private int _countRepeatFrameLimit = 100;

    private void Start()
    {

    }

    /// <summary>
    /// Set by a successful list or single-deal refresh; stops the periodic list request in Update.
    /// </summary>
    private bool _isPromoDataRefresh;
    private int _count;

    // Update is called once per frame
    void Update()
    {
        // _count starts at 0, so the first list request goes out on the first frame, then on
        // frames 100, 200 and so on until one succeeds.
        if(_count% _countRepeatFrameLimit == 0 && !_isPromoDataRefresh)
        {
            StartCoroutine(RefreshPromoData());
        }
        _count++;
        // A failed bank request clears _isDataRequestInProcess without setting _isDataRefresh, so
        // the next frame with a token tries again.
        if (_isDataRefresh || _isDataRequestInProcess)
        {
            return;
        }

        _backToken = AuthManager.I.BackToken;
        if (_backToken != string.Empty && _backToken != null)
        {
            StartCoroutine(GetBankProducts());
        }
    }

    public IEnumerator GetBankProducts()
    {
        if (_backToken == string.Empty)
        {
            yield break;
        }
        _isDataRequestInProcess = true;

        UnityWebRequest request = new UnityWebRequest(URL_BANK_PRODUCTS, "GET");
        request.SetRequestHeader("Authorization", "Bearer " + _backToken);
        request.SetRequestHeader("Content-type", "application/json");
        request.downloadHandler = new DownloadHandlerBuffer();

        yield return request.SendWebRequest();

        if (!request.isHttpError && !request.isNetworkError && request.responseCode == 200)
        {
            Debug.Log(" Product responce:  " + request.downloadHandler.text);

            string jsonMain = request.downloadHandler.text;
            var products = JsonUtility.FromJson<BankProductsProxy>(jsonMain);

            // Only products that already have a stored BankItem with the same ProductId are kept;
            // the rest are skipped, and SingleOrDefault throws if two stored items share an id.
            var oldList = DataManager.I.GameDB.BankItems;

            // ActiveBankItems is rebuilt only when the response lists at least one product; an
            // empty list keeps the old active items but still counts as a successful refresh.
            if (products.BankProducts.Length > 0)
            {
                DataManager.I.GameDB.ActiveBankItems = new List<BankItem>();
                var newList = DataManager.I.GameDB.ActiveBankItems;

                foreach (var model in products.BankProducts)
                {
                    var itemDb = oldList.SingleOrDefault(i => i.ProductId == model.productId );
                    // The matched object is the instance held in BankItems, so the changes below
                    // show in both lists.
                    if (itemDb != null)
                    {
                        var itemType = BankItemConverter.GetItemType(model);
                        itemDb.HintCount = model.value;
                        itemDb.HintOldCount = model.valueAdditional;
                        itemDb.itemType = itemType;
                        // TimeLimit is only written for limited-time offers; other item types keep
                        // their previous value.
                        if (itemType == BankItemEnum.LimitedTimeOffer)
                        {
                            itemDb.TimeLimit = model.timeOffer;
                        }
                        newList.Add(itemDb);
                    }
                }

                // Sorted by ascending HintCount, e.g. 50, 10, 25 become 10, 25, 50.
                newList.Sort((x, y) => x.HintCount.CompareTo(y.HintCount));
            }

            // The bank is reinitialized and the data saved even when no product matched.
            BankManager.I.InitBank();
            DataManager.I.SaveData();
            _isDataRefresh = true;
        }
        _isDataRequestInProcess = false;
        request.Dispose();
    }

    IEnumerator RefreshPromoData()
    {
        WWWForm form = new WWWForm();

        UnityWebRequest wwwRequest = UnityWebRequest.Get(URL_PROMO);
        wwwRequest.SetRequestHeader("Authorization", "Bearer " + _backToken);
        wwwRequest.downloadHandler = new DownloadHandlerBuffer();

        yield return wwwRequest.SendWebRequest();

        if (!wwwRequest.isHttpError && !wwwRequest.isNetworkError && wwwRequest.responseCode == 200)
        {
            string jsonMain = wwwRequest.downloadHandler.text;
            var promo = JsonUtility.FromJson<Promo>(jsonMain);
            // The stored deal models are merged first, then the raw response is kept as
            // GameDB.Promo.
            RefreshUserPromoData(promo);
            _isPromoDataRefresh = true;
            DataManager.I.GameDB.Promo = promo;
            DataManager.I.SaveData();
        }
        else
        {
            Debug.Log("SetPromoData error: " + wwwRequest.downloadHandler.text);
        }
        wwwRequest.Dispose();
    }

    private void RefreshUserPromoData(Promo promo)
    {
        var promoUserModels = DataManager.I.GameDB.UserPromoHolder.models;

        foreach (var deal in promo.Deals)
        {
            // Deals are matched to saved models by id; SingleOrDefault throws if two saved models
            // share one.
            var model = promoUserModels.SingleOrDefault(m => m.id == deal.id);
            if (model == null)
            {
                // A deal not seen before is added with all its server fields, taking the server's
                // requirement objects whole.
                model = new PromoItemModel();
                model.id = deal.id;
                model.defaultValue = deal.defaultValue;
                model.additionalValue = deal.additionalValue;
                model.purchaseId = deal.purchaseId;
                model.delayPromo = deal.duration;
                model.screenName = deal.name;
                model.requirementsCommon = deal.requirements.RequirementsCommonSale;
                model.requirementsPrize = deal.requirements.RequirementsPrize;
                promoUserModels.Add(model);
            }
            else
            {
                // Status flags are only raised: a deal reported active, bought or expired sets the
                // stored flag, but a false from the server leaves the saved value.
                if (deal.isActive)
                {
                    model.isActive = deal.isActive;
                }
                if (deal.isBought)
                {
                    model.isBought = deal.isBought;
                }
                if (deal.isExpired)
                {
                    model.isExpired = deal.isExpired;
                }

                model.purchaseId = deal.purchaseId;
                model.defaultValue = deal.defaultValue;
                model.additionalValue = deal.additionalValue;
                model.delayPromo = deal.duration;
                model.screenName = deal.name;
                model.requirementsCommon = deal.requirements.RequirementsCommonSale;
                // Only these two prize fields are copied onto the existing object, so its id and
                // userCancelFirstDisplay keep their saved values.
                model.requirementsPrize.ifCancelFirstDisplayShowAfterLevelsComplete = deal.requirements.RequirementsPrize.ifCancelFirstDisplayShowAfterLevelsComplete;
                model.requirementsPrize.necessaryСompleteLevels = deal.requirements.RequirementsPrize.necessaryСompleteLevels;
            }
        }

        // The merged list is replaced by a copy ordered by id, e.g. ids 3, 1, 2 become 1, 2, 3.
        var orderedPromoModels = promoUserModels.OrderBy(d => d.id).ToList();
        DataManager.I.GameDB.UserPromoHolder.models = orderedPromoModels;
    }

    public IEnumerator RefreshPromoItem(int dealId)
    {
        // A deal is started from PromoManager.Start, before Update has copied the token.
        _backToken = DataManager.I.GameDB.ServerToken;
        WWWForm form = new WWWForm();
        // The deal whose timer should start is sent as a form field in the POST body.
        form.AddField("dealId", dealId);

        UnityWebRequest wwwRequest = UnityWebRequest.Post(URL_PROMO_START, form);
        wwwRequest.SetRequestHeader("Authorization", "Bearer " + _backToken);
        wwwRequest.downloadHandler = new DownloadHandlerBuffer();

        yield return wwwRequest.SendWebRequest();

        if (!wwwRequest.isHttpError && !wwwRequest.isNetworkError && wwwRequest.responseCode == 200)
        {
            string jsonMain = wwwRequest.downloadHandler.text;
            var deal = JsonUtility.FromJson<Deals>(jsonMain);
            RefreshUserPromoItem(deal);
            // Marking promo data refreshed here also stops the periodic list request in Update.
            _isPromoDataRefresh = true;
            DataManager.I.SaveData();
        }
        else
        {
            Debug.Log("SetPromoData error: " + wwwRequest.downloadHandler.text);
            var model = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.id == dealId);
            DataManager.I.SaveData();
        }
        wwwRequest.Dispose();
    }

    private void RefreshUserPromoItem(Deals deal)
    {
        // Expects the deal to be stored already; for an unknown id model is null and the
        // unconditional assignments below throw.
        var model = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.id == deal.id);
        if (deal.isActive)
        {
            model.isActive = deal.isActive;
        }
        if (deal.isBought)
        {
            model.isBought = deal.isBought;
        }
        if (deal.isExpired)
        {
            model.isExpired = deal.isExpired;
        }

        model.purchaseId = deal.purchaseId;
        model.defaultValue = deal.defaultValue;
        model.additionalValue = deal.additionalValue;
        model.delayPromo = deal.duration;
        model.screenName = deal.name;
        model.requirementsCommon = deal.requirements.RequirementsCommonSale;
        model.requirementsPrize.ifCancelFirstDisplayShowAfterLevelsComplete = deal.requirements.RequirementsPrize.ifCancelFirstDisplayShowAfterLevelsComplete;
        model.requirementsPrize.necessaryСompleteLevels = deal.requirements.RequirementsPrize.necessaryСompleteLevels;
        // Derived from whatever timeStart is already stored, e.g. timeStart 1000 with delayPromo
        // 3600 gives timeEnd 4600.
        model.timeEnd = model.timeStart + model.delayPromo;
    }

}
