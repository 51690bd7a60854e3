/*
 * Checks the closet and relics pagers from the menu of a played save. Game.Run clicks buttons by
 * name, swipes pagers by a pixel offset and taps screen points from the layout above. The tests
 * then read which popup opened, its title and colours, the item's state and the UI state on
 * leaving. Tap waits 0.5 s after each tap so a popup has opened before the asserts run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The closet and the relics as the host lays them out: items in rows of four from the top left, tapped at
// x 180, 420, 660, 900 and y 1440, 1104, 864 (a unit half above each item).
public class CollectionTests
{
    // A played save (tutorial done), on the menu.
    static void OpenMenu()
    {
        Game.Play("\"tutorialPhase\": 26");
        Game.Run("click UIController.ShowMenu", "wait 1");
    }

    static void Tap(int x, int y) { Game.Run("tap " + x + " " + y, "wait 0.5"); }

    [Fact]
    public void TheClosetOpensOwnedAndLockedCatsAndSkinsPageByPage()
    {
        OpenMenu();
        // Skin 0 is now owned, so on the skin pages it opens SkinPopup, while skin 2, not owned,
        // opens CatPopup under the skin's name.
        GeneralStats.idSkins[0].AddOne();
        Game.Run("click MenuController.ShowClosetMenu", "wait 1");
        // The first item is cat 0, whose popup shows the share button; the fourth, cat 3, shows
        // none.
        Tap(180, 1440);
        Assert.True(CatPopup.instance.gameObject.activeSelf);
        Assert.Equal(GeneralStats.idCats[0].GetName(), CatPopup.instance.titleText.text);
        Assert.True(CatPopup.instance.shareButton.activeSelf);
        Game.Run("click CatPopup.Close");
        Tap(900, 1440);
        Assert.Equal(GeneralStats.idCats[3].GetName(), CatPopup.instance.titleText.text);
        Assert.False(CatPopup.instance.shareButton.activeSelf);
        // Two swipes of -600 px, each given 1 s to settle, reach the page where the skins begin.
        Game.Run("click CatPopup.Close", "drag ClosetPager -600 0", "wait 1", "drag ClosetPager -600 0", "wait 1");

        Tap(180, 1440);
        Assert.True(SkinPopup.instance.gameObject.activeSelf);
        Assert.Equal(GeneralStats.idSkins[0].GetName(), SkinPopup.instance.titleText.text);
        Game.Run("click SkinPopup.Close");
        Tap(660, 1440);
        Assert.Equal(GeneralStats.idSkins[2].GetName(), CatPopup.instance.titleText.text);
        Assert.False(CatPopup.instance.shareButton.activeSelf);

        Game.Run("click CatPopup.Close", "click ClosetPager.CloseButton", "wait 1");
        Assert.True(ClosetPager.instance == null);
        Assert.Equal(UIState.Menu, UIController.uiState);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void AfterTheRatePopupTheClosetStillOpensPopups()
    {
        OpenMenu();
        // Page button 7 jumps straight to a later page. Its second item on the second row opens
        // the rate popup, and after Later the first item, skin 73, still opens as usual.
        Game.Run("click MenuController.ShowClosetMenu", "wait 1", "click ClosetPager.PageButtonIconPressed 7", "wait 1");
        Tap(420, 1104);
        Assert.True(RatePopup.instance.gameObject.activeSelf);
        Game.Run("click RatePopup.Later");
        Tap(180, 1440);
        Assert.True(CatPopup.instance.gameObject.activeSelf);
        Assert.Equal(GeneralStats.idSkins[73].GetName(), CatPopup.instance.titleText.text);
    }

    [Fact]
    public void ASocialSkinUnlockedWhileTheClosetIsOpenPopsUpThere()
    {
        OpenMenu();
        Game.Run("click MenuController.ShowClosetMenu", "wait 1");
        // Liking is set directly and CheckUnlocks called while the closet is open. Within 0.5 s
        // skin 170 is unlocked and its SkinPopup shown over the closet. Closing it leaves the
        // closet full screen with no popup flagged.
        GeneralStats.wasFacebookLiked.SetValue(true);
        GameControl.instance.CheckUnlocks();
        Game.Wait(0.5f);
        Assert.True(SkinPopup.instance.gameObject.activeSelf);
        Assert.Equal(GeneralStats.idSkins[170].GetName(), SkinPopup.instance.titleText.text);
        Assert.NotEqual(0, GeneralStats.idSkins[170].state.content);
        Game.Run("click SkinPopup.Close");
        Assert.False(ClosetPager.isOnPopup);
        Assert.Equal(UIState.MenuFullScreen, UIController.uiState);
    }

    [Fact]
    public void TheRelicsPageByZoneOpenFoundAndLockedRelicsAndMarkThemSeen()
    {
        OpenMenu();
        GeneralStats.idRelics[0].AddOne();
        GeneralStats.idRelics[6].AddOne();
        Game.Run("click MenuController.ShowRelicMenu", "wait 1");
        // After AddOne relic 0 reads 1 and relic 6 reads 2; opening the menu leaves both as they
        // are.
        Assert.Equal(1, GeneralStats.idRelics[0].state.content);
        Assert.Equal(2, GeneralStats.idRelics[6].state.content);
        Tap(180, 1440);
        Assert.Equal(GeneralStats.idRelics[0].GetName(), RelicPopup.instance.titleText.text);
        Assert.Equal(Color.white, RelicPopup.instance.relicRend.color);

        Game.Run("click RelicPopup.Close", "drag RelicsPager1 -600 0", "wait 1");
        // Relic 6 drops to 1 only once its zone's page has been shown.
        Assert.Equal(1, GeneralStats.idRelics[6].state.content);
        Tap(420, 1440);
        Assert.Equal(GeneralStats.idRelics[6].GetName(), RelicPopup.instance.titleText.text);
        Game.Run("click RelicPopup.Close");
        Tap(660, 1440);
        Assert.Equal(GeneralStats.idRelics[7].GetName(), RelicPopup.instance.titleText.text);
        // Found relics show white and a locked one (relic 7) black.
        Assert.Equal(Color.black, RelicPopup.instance.relicRend.color);

        Game.Run("click RelicPopup.Close", "click RelicsPager1.CloseButton", "wait 1");
        Assert.True(RelicsPager1.instance == null);
        Assert.Equal(UIState.Menu, UIController.uiState);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void SwipingTheRelicsShowsTheNextZoneComingIn()
    {
        OpenMenu();
        GeneralStats.idRelics[6].AddOne();
        Game.Run("click MenuController.ShowRelicMenu", "wait 1");
        var pager = RelicsPager1.instance;
        // A hand-built drag 40 px left, begun and moved once without release, is enough for the
        // incoming page (filler B) to fill. Its second item (relic 6) turns white and its third
        // black, and the second dynamic prefab is reparented under it.
        var e = new PointerEventData(EventSystem.current) { position = new Vector2(500, 960), delta = new Vector2(-40, 0) };
        pager.OnBeginDrag(e);
        pager.OnDrag(e);
        Assert.Equal(Color.white, pager.pageFillerRelicB.itemTransformList[1].color);
        Assert.Equal(Color.black, pager.pageFillerRelicB.itemTransformList[2].color);
        Assert.Equal(pager.pageFillerRelicB.dynamicUITransform, pager.dynamicUIPrefabs[1].transform.parent);
    }
}
