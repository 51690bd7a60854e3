/*
 * A store panel that subscribes itself in Start and shows the two exchange prices, coloured by
 * whether the player can afford them. Money purchases go to Purchases. The two exchanges take
 * shells or wood, give coins, start the coin animation and recolour the prices. Closing runs every
 * callback in callbackList and then destroys the panel, so a new one is created each time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

// The store: shell packs and no-ads bought with money (through Purchases), coins bought with shells or with wood.
public class StoreBoard : Interface {
    public static StoreBoard instance;

    public Canvas canvas;
    public CoinsController coinsController;
    public List<UnityEvent> callbackList = new List<UnityEvent>();

    public Text hardExchangePriceText;
    public Text woodExchangePriceText;
    public Color affordableColor = Color.white;
    public Color unaffordableColor = Color.red;
    public int hardExchangePrice = 10;
    public int hardExchangeCoins = 1000;
    public int woodExchangePrice = 100;
    public int woodExchangeCoins = 200;

    /// <summary>
    /// Blocks closing by an outside tap until Update has counted it down. Suscribe sets it to half
    /// a second.
    /// </summary>
    float closeCooldown = 1f;

    void Awake() {
        instance = this;
        canvas.worldCamera = Camera.main;
    }

    void Start() {
        Suscribe();
        hardExchangePriceText.text = hardExchangePrice.ToString();
        woodExchangePriceText.text = woodExchangePrice.ToString();
        CheckColor();
    }

    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
        closeCooldown = 0.5f;
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        // The callbacks run before base.Back and Destroy, while the panel still exists.
        foreach (UnityEvent callback in callbackList) {
            callback.Invoke();
        }
        base.Back();
        Destroy(gameObject);
    }

    void Update() {
        if (closeCooldown > 0) {
            closeCooldown -= Time.deltaTime;
        }
    }

    public void ForceOrder(int _order) {
        canvas.sortingOrder = _order;
    }

    public void CheckColor() {
        // Example: with 9 shells and a price of 10, the shell price is shown red.
        hardExchangePriceText.color = GeneralStats.hardCoins.content >= hardExchangePrice ? affordableColor : unaffordableColor;
        woodExchangePriceText.color = GeneralStats.wood.content >= woodExchangePrice ? affordableColor : unaffordableColor;
    }

    public void BuyShells(int _pack) {
        MelvovexAudio.WEvent("button");
        Purchases.instance.Buy(_pack);
    }

    public void BuyNoAds() {
        MelvovexAudio.WEvent("button");
        Purchases.instance.BuyNoAds();
    }

    public void ExchangeHard() {
        // Nothing happens unless the balance covers the price. With the defaults, 10 shells become
        // 1000 coins, and CheckColor turns the price red if fewer than 10 shells remain.
        if (GeneralStats.hardCoins.content >= hardExchangePrice) {
            MelvovexAudio.WEvent("buy");
            GeneralStats.AddHard(-hardExchangePrice);
            GeneralStats.AddCoins(hardExchangeCoins);
            StaticAnalytics.ChangeHard(hardExchangePrice, hardExchangeCoins);
            coinsController.StartAnim(1, hardExchangePriceText.transform.position, hardExchangeCoins);
            CheckColor();
        }
    }

    public void ExchangeWood() {
        // Works like ExchangeHard, but with wood: by default 100 wood for 200 coins.
        if (GeneralStats.wood.content >= woodExchangePrice) {
            MelvovexAudio.WEvent("buy");
            GeneralStats.AddWood(-woodExchangePrice);
            GeneralStats.AddCoins(woodExchangeCoins);
            StaticAnalytics.ChangeWood(woodExchangePrice, woodExchangeCoins);
            coinsController.StartAnim(1, woodExchangePriceText.transform.position, woodExchangeCoins);
            CheckColor();
        }
    }

    public void CloseButton() {
        Back();
    }

    public void CloseOutside() {
        if (closeCooldown <= 0) {
            Back();
        }
    }
}
