/*
 * Sets up Unity IAP on Start with three consumable shell packs and one non-consumable no-ads
 * product. It keeps the store controller once OnInitialized arrives; until then Buy and BuyNoAds
 * do nothing. ProcessPurchase applies each purchase. No-ads sets the static flag that Publi reads.
 * A pack adds hard currency and sets the UIController flags for the bought popup.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

// Billing: shell packs and no-ads, bought with money through the platform's store.
public class Purchases : MonoBehaviour, IStoreListener {

    public static Purchases instance;
    public static bool noads;

    const string NOADS = "noads";
    static readonly string[] shellProducts = { "shells_small", "shells_medium", "shells_big" };
    /// <summary>
    /// Parallel to shellProducts: pack i gives shellQuantities[i], so shells_medium gives 300.
    /// </summary>
    static readonly int[] shellQuantities = { 50, 300, 1000 };

    IStoreController controller;

    void Awake() {
        instance = this;
    }

    void Start() {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string product in shellProducts) {
            builder.AddProduct(product, ProductType.Consumable);
        }
        builder.AddProduct(NOADS, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    // Re-reads the no-ads purchase from the store's receipts.
    public void Recheck() {
        if (controller != null) {
            // A non-consumable keeps its receipt, so this restores no-ads on every initialization.
            noads = controller.products.WithID(NOADS).hasReceipt;
        }
    }

    public void Buy(int _pack) {
        if (controller != null) {
            // _pack indexes shellProducts, from 0 to 2.
            controller.InitiatePurchase(shellProducts[_pack]);
        }
    }

    public void BuyNoAds() {
        if (controller != null) {
            controller.InitiatePurchase(NOADS);
        }
    }

    public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions) {
        controller = _controller;
        Recheck();
    }

    public void OnInitializeFailed(InitializationFailureReason _error) {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        string id = e.purchasedProduct.definition.id;
        if (id == NOADS) {
            noads = true;
        } else {
            // The product id's position in shellProducts picks its quantity.
            int qty = shellQuantities[Array.IndexOf(shellProducts, id)];
            GeneralStats.AddHard(qty);
            StaticAnalytics.PurchaseHard(qty, e);
            UIController.instance.buyedPopupQty = qty;
            UIController.instance.buyedPopup = true;
        }
        // Complete tells Unity IAP the purchase is finished, so a consumed pack is not delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason) {
    }
}
