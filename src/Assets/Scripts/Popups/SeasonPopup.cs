/*
 * Fills the popup with this month's two seasonal skins on pooled maniquis and hands them back to
 * SailorPool on close. PrepareForSeason has to run before Back, which returns whatever the two
 * slots hold.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// Shows this month's two seasonal skins.
public class SeasonPopup : Popup {

    public Canvas canvas;
    public Transform[] catContainers;
    public Text titleText;

    /// <summary>
    /// Slot i pairs a maniqui with the skin it wears, so Back can return both together.
    /// </summary>
    Cat[] cats = new Cat[2];
    Skin[] skins = new Skin[2];

    void Awake() {
        canvas.worldCamera = Camera.main;
    }

    public override void Suscribe() {
        BackStackAndroid.stack.Add(this);
        base.Suscribe();
    }

    public override void Back() {
        MelvovexAudio.WEvent("button");
        UIController.instance.ClosedMenu();
        for (int i = 0; i < 2; i++) {
            SailorPool.ReturnSailor(cats[i], skins[i]);
            cats[i] = null;
            skins[i] = null;
        }
        gameObject.SetActive(false);
        active = false;
        base.Back();
    }

    public void PrepareForSeason() {
        int month = DateTime.Now.Month;
        titleText.text = Localization.GetText("achievement_cats_skins", 15).Replace("{0}", Localization.GetText("months", month - 1));
        for (int i = 0; i < 2; i++) {
            // Seasonal skins are listed two per month, starting with January, so March reads
            // entries 4 and 5.
            SkinMeta meta = GameControl.instance.seasonalSkins[(month - 1) * 2 + i];
            cats[i] = SailorPool.GetManiqui();
            skins[i] = SailorPool.GetSkin(meta);
            cats[i].SetupSkin(skins[i]);
            cats[i].transform.SetParent(catContainers[i]);
            // One order above the canvas draws the cats over the popup's art.
            cats[i].SetupOrder(canvas.sortingOrder + 1);
            cats[i].SetupLayer(canvas.sortingLayerName);
            cats[i].transform.localScale = Vector3.one;
            cats[i].transform.localPosition = Vector3.zero;
            // Skins the player does not own yet are shown in grey.
            cats[i].GreyScale(meta.state.content == Content.Locked);
        }
    }

    public void Close() {
        Back();
    }

    public void CloseOutside() {
        if (closeCooldown <= 0) {
            Back();
        }
    }
}
