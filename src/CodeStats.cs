/*
 * Redeems a gift code against the Realtime Database node that Initialize binds, so Initialize must
 * run before Redeem. Redeem checks the code's characters, this device's record of used codes and
 * the network, then reads the code's reward map. It marks the code used, grants each entry through
 * GeneralStats and queues a popup for it on UIController. Every path ends in one Code.instance
 * Failure or Success call.
 */
using System;
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;

// Gift codes: each code and its reward (coins, hard, wood, skin, cat) are kept in the cloud store under codes/<CODE>.
// A code is redeemed once on a device.
public static class CodeStats {

    static DatabaseReference codes;

    public static void Initialize() {
        codes = FirebaseDatabase.DefaultInstance.RootReference.Child("codes");
    }

    public static void Redeem(string _code) {
        // An empty code, or one with any of . # $ [ ] /, which database keys cannot hold, fails
        // with 0 before anything is read.
        if (string.IsNullOrEmpty(_code) || _code.IndexOfAny(new[] { '.', '#', '$', '[', ']', '/' }) >= 0) {
            Code.instance.Failure(0);
            return;
        }
        // The used flag is a local pref keyed by the code string itself; a flag already set fails
        // with 1.
        PrefBool redeemed = new PrefBool("code_" + _code, Pref.MergeType.Local, false);
        if (redeemed.content) {
            Code.instance.Failure(1);
            return;
        }
        var read = codes.Child(_code).GetValueAsync();
        // No network or a faulted read fails with 2 and leaves the code unused.
        if (Application.internetReachability == NetworkReachability.NotReachable || read.IsFaulted) {
            Code.instance.Failure(2);
            return;
        }
        Dictionary<string, object> reward = read.Result.Value as Dictionary<string, object>;
        // A missing node, or one that is not a key/value map, fails with 0.
        if (reward == null) {
            Code.instance.Failure(0);
            return;
        }
        redeemed.SetValue(true);

        foreach (KeyValuePair<string, object> item in reward) {
            // Every value goes through Convert.ToInt32, whatever its key. Keys other than the five
            // below are skipped but still count in reward.Count. Each lambda captures its own
            // value, so coins 100 and wood 20 queue popups showing 100 and 20.
            int value = Convert.ToInt32(item.Value);
            switch (item.Key) {
                case "coins":
                    GeneralStats.AddCoins(value);
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<FishingPopup>().Money(value, false);
                    });
                    break;
                case "hard":
                    GeneralStats.AddHard(value);
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<FishingPopup>().HardMoney(value, false);
                    });
                    break;
                case "wood":
                    GeneralStats.AddWood(value);
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<FishingPopup>().Wood(value, 1);
                    });
                    break;
                case "skin":
                    // For skins and cats the value is an id into GeneralStats' dictionaries, not
                    // an amount. newSkin is read after AddOne, so the popup gets the state that
                    // AddOne left.
                    SkinMeta skin = GeneralStats.idSkins[value];
                    skin.AddOne();
                    bool newSkin = skin.state.content == -1;
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<SkinPopup>().PrepareFor(skin, newSkin, true);
                    });
                    break;
                case "cat":
                    CatMeta cat = GeneralStats.idCats[value];
                    cat.AddOne();
                    bool newCat = cat.state.content == -1;
                    UIController.instance.queue.Add(() => {
                        MelvovexAudio.WEvent("popup");
                        PopupPool.Instance.ReusePopup<CatPopup>().PrepareForCat(cat, newCat, true);
                    });
                    break;
            }
        }
        // Example: a reward of coins 100 and skin 3 adds 100 coins and one of skin 3, queues two
        // popups and reports Success(true).
        Code.instance.Success(reward.Count > 0);
    }
}
