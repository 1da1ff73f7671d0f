using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public Text text;
    /// <summary>
    /// Static, so the controller stored in OnInitialized is shared by every instance and can be
    /// read by the static CheckBuyState.
    /// </summary>
    private static IStoreController _storeController;

    private static IExtensionProvider _storeExtensionProvider;

    private int _currentProductIndex;
    private string _currentProductId;

    [Header("NON Consumable")]
    [Tooltip("Не многоразовые товары. Больше подходит для отключения рекламы и т.п.")]
    public string[] NonConsumableProducts;
    public Text[] NonConsumaleProductPrices;

    [Space(10)]
    [Header("Consumable")]
    [Tooltip("Многоразовые товары. Больше подходит для покупки игровой валюты и т.п.")]
    public string[] ConsumableProducts;
    public TMPro.TextMeshProUGUI[] ConsumableProductPrices;

    /// <summary>
    /// Filled with every product the store returns in OnInitialized and passed to RefreshBankData
    /// for prices.
    /// </summary>
    public Product[] products;

    /// <summary>
    /// Set by BuyConsumable and cleared by each success and failure handler; while it is true,
    /// further BuyConsumable calls return at once.
    /// </summary>
    public bool IsPurchasinginProgress;

    // Events
    public delegate void OnSuccessConsumable(PurchaseEventArgs args);
    public delegate void OnSuccessNonConsumable(PurchaseEventArgs args);
    public delegate void OnFailedPurchase(Product product, PurchaseFailureReason failureReason);

    /// <summary>
    /// Static, so listeners can subscribe without a reference to the instance; raised only from
    /// OnSuccessC, OnSuccessNC and OnFailedP.
    /// </summary>
    public static event OnSuccessConsumable OnPurchaseConsumable;
    public static event OnSuccessNonConsumable OnPurchaseNonConsumable;
    public static event OnFailedPurchase PurchaseFailed;

    public List<Button> AllPurchaseButtons;

    public float StoreConnectionTimer;

    private PromoItemModel _promoModel;

    public static PurchaseManager I
    {
        get;
        set;
    }

    private void Awake()
    {
        I = this;
        I.IsPurchasinginProgress = false;
    }

    private void Start()
    {
        StartCoroutine(InitializePurchasingAcync());
    }

    private void Update()
    {
    }

    public void SwitchPurchaseButtonsState(bool state)
    {
    }

    /// <summary>
    /// Returns the product's hasReceipt flag, which is true for an owned non-consumable; it reads
    /// the static controller, so OnInitialized must have run first.
    /// </summary>
    public static bool CheckBuyState(string id)
    {
        var curProduct = _storeController.products.WithID(id);
        if (curProduct.hasReceipt)
        {
            return true;
        }

        return false;
    }

    public void InitializePurchasing()
    {  
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);
        foreach (var item in ConsumableProducts)
        {
            builder.AddProduct(item, ProductType.Consumable);
        }

        foreach (var item in NonConsumableProducts)
        {
            builder.AddProduct(item, ProductType.NonConsumable);
        }


        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Builds the same catalog as InitializePurchasing. Initialization finishes later through
    /// OnInitialized or OnInitializeFailed, not at the yield, which only ends the coroutine one
    /// frame later.
    /// </summary>
    public IEnumerator InitializePurchasingAcync()
    {
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);
        foreach (var item in ConsumableProducts)
        {
            builder.AddProduct(item, ProductType.Consumable);
        }

        foreach (var item in NonConsumableProducts)
        {
            builder.AddProduct(item, ProductType.NonConsumable);
        }

        UnityPurchasing.Initialize(this, builder);
        yield return null;
    }

    private bool IsInitialized()
    {
        // Both are stored in OnInitialized; until it runs, the buy methods do nothing.
        return _storeController != null && _storeExtensionProvider != null;
    }

    /// <summary>
    /// The index becomes the product id as text: index 3 looks up the id "3". This overload
    /// therefore only finds products whose ids are such numbers.
    /// </summary>
    public void BuyConsumable(int index)
    {
        if (I.IsPurchasinginProgress)
            return;

        I.IsPurchasinginProgress = true;
        SwitchPurchaseButtonsState(!I.IsPurchasinginProgress);
        BuyProductID(index.ToString());
    }

    /// <summary>
    /// Takes the store id directly; unlike the index overload it does not call
    /// SwitchPurchaseButtonsState.
    /// </summary>
    public void BuyConsumable(string productId)
    {
        if (I.IsPurchasinginProgress)
            return;

        I.IsPurchasinginProgress = true;
        BuyProductID(productId);
    }

    /// <summary>
    /// Uses the same index-to-id rule as BuyConsumable(int) but neither checks nor sets
    /// IsPurchasinginProgress.
    /// </summary>
    public void BuyNonConsumable(int index)
    {
        BuyProductID(index.ToString());
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            _currentProductId = productId;
            Product product = _storeController.products.WithID(productId);

            //If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // An ordinary purchase clears isActivePurchase on every promo model and saves
                // before starting. BuyPromoProduct sets the flag on its own model, so the stored
                // flags tell whether the purchase in progress began from a promo.
                foreach (var model in DataManager.I.GameDB.UserPromoHolder.models)
                {
                    model.isActivePurchase = false;
                }
                DataManager.I.SaveData();
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                _storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // A missing or unavailable product takes the same path as a store failure:
                // PurchaseFailed listeners receive ProductUnavailable and the progress flag is
                // reset.
                OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
        }
    }

    public void BuyPromoProduct(PromoItemModel model)
    {
        if (model == null)
            return;

        if (IsInitialized())
        {
            Product product = _storeController.products.WithID(model.purchaseId);

            if (product != null && product.availableToPurchase)
            {
                // Marked and saved before InitiatePurchase, so the flag is already in storage when
                // the store calls back.
                model.isActivePurchase = true;
                DataManager.I.SaveData();
                _storeController.InitiatePurchase(product);
            }
            else
            {
                OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Storing both makes IsInitialized true.
        _storeController = controller;
        _storeExtensionProvider = extensions;


        RefreshBankData refreshBD = new RefreshBankData();
        // Prices reach the bank only after the store has loaded product data; the bank is built
        // after that.
        products = controller.products.all;
        refreshBD.RefreshBankPrices(this.products);
        BankManager.I.InitBank();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// The consumable list is checked first, so an id that is in both lists counts as consumable.
    /// SingleOrDefault returns the matching id or null, and throws if the same id appears twice in
    /// one list. Complete is returned in every case, including unrecognized ids, so the store
    /// treats the transaction as finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (ConsumableProducts.Length > 0 && string.Equals(args.purchasedProduct.definition.id, ConsumableProducts.SingleOrDefault(p => p == args.purchasedProduct.definition.id), StringComparison.Ordinal))
        {
            OnSuccessC(args);
        }
        else if (NonConsumableProducts.Length > 0 && string.Equals(args.purchasedProduct.definition.id, NonConsumableProducts.SingleOrDefault(p => p == args.purchasedProduct.definition.id), StringComparison.Ordinal))
        {
            OnSuccessNC(args);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Raises OnPurchaseConsumable, then clears the progress flag and stops the native activity
    /// indicator; it is virtual so a subclass can change this reaction.
    /// </summary>
    protected virtual void OnSuccessC(PurchaseEventArgs args)
    {
        if (OnPurchaseConsumable != null) // Если есть кто-то в роли слушателя.
            OnPurchaseConsumable(args); // Вызываем событие.

        I.IsPurchasinginProgress = false;
        SwitchPurchaseButtonsState(!I.IsPurchasinginProgress);
        Handheld.StopActivityIndicator();
    }

    protected virtual void OnSuccessNC(PurchaseEventArgs args)
    {
        if (OnPurchaseNonConsumable != null) // Если есть кто-то в роли слушателя.
            OnPurchaseNonConsumable(args); // Вызываем событие.

        I.IsPurchasinginProgress = false;
        SwitchPurchaseButtonsState(!I.IsPurchasinginProgress);
        Handheld.StopActivityIndicator();
    }

    protected virtual void OnFailedP(Product product, PurchaseFailureReason failureReason)
    {
        if (PurchaseFailed != null) // Если есть кто-то в роли слушателя.
            PurchaseFailed(product, failureReason); // Вызываем событие.

        I.IsPurchasinginProgress = false;
        SwitchPurchaseButtonsState(!I.IsPurchasinginProgress);

        // product is null when BuyProductID or BuyPromoProduct found no product for the id, hence
        // the "null" text.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product != null ? product.definition.storeSpecificId : "null", failureReason));
        Handheld.StopActivityIndicator();
    }

    /// <summary>
    /// The IStoreListener entry for failures on the store side; the buy methods also call it
    /// directly when a product is unavailable.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        OnFailedP(product, failureReason);
        I.IsPurchasinginProgress = false;
        SwitchPurchaseButtonsState(!I.IsPurchasinginProgress);
        Handheld.StopActivityIndicator();
    }
}
