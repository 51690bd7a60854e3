using System.Linq;
using UnityEngine;
using Xunit;

// The gacha as the menu opens it: Buy1 and Buy2 ring bells of the shown collection (Hats first); each bell's skin
// shows in a SkinPopup whose close rings the next one.
public class GachaTests
{
    static SkinMeta[] hats;

    // A played save (tutorial done) with the gacha open on its first collection.
    static void OpenGacha(int coins)
    {
        Game.Play("\"tutorialPhase\": -1, \"firstInit\": 1");
        // Sets the balance to exactly the given coins, whatever the save starts with.
        GeneralStats.AddCoins(coins - GeneralStats.coins.content);
        Game.Run("click UIController.ShowMenu", "click MenuController.ShowGachaMenu", "wait 1");
        // Taken after the launch, since the relaunch empties idSkins.
        hats = GeneralStats.idSkins.Values.Where(s => s.collection == MetaCategory.Collection.Hats).OrderBy(s => s.index).ToArray();
    }

    /// <summary>
    /// A newly won skin has state -1, so summing absolute values counts it among the owned ones.
    /// </summary>
    static int Owned() { return hats.Sum(s => Mathf.Abs(s.state.content)); }

    // Waits for each bell's popup and closes it.
    static void CloseBells(int bells)
    {
        for (int i = 0; i < bells; i++)
        {
            // Each popup is waited for, since it does not show at once.
            Game.Until(() => SkinPopup.instance != null && SkinPopup.instance.gameObject.activeSelf, 5);
            Game.Run("click SkinPopup.Close");
        }
    }

    [Fact]
    public void AFreeBellAPaidBellAndElevenBellsAddSkinsAndTakeCoins()
    {
        OpenGacha(1100);
        // The first bell of a collection is free. The next one costs 100.
        Game.Run("click GachaController.Buy1");
        CloseBells(1);
        Assert.Equal(1100, GeneralStats.coins.content);
        Assert.Equal(1, hats.Count(s => s.state.content == -1));
        Game.Run("click GachaController.Buy1");
        CloseBells(1);
        Assert.Equal(1000, GeneralStats.coins.content);
        Assert.Equal(2, Owned());

        // Eleven bells cost 1000. The first rings at once, leaving 10, as the popup's number
        // shows.
        Game.Run("click GachaController.Buy2");
        Assert.Equal(0, GeneralStats.coins.content);
        Assert.Equal(10, GeneralStats.bellsLeft);
        Game.Until(() => SkinPopup.instance.gameObject.activeSelf, 5);
        Assert.Contains("[number] 10", Host.Screen());
        CloseBells(11);
        Assert.Equal(13, Owned());
        Assert.Equal(0, GeneralStats.bellsLeft);
        Assert.Equal(UIState.MenuFullScreen, UIController.uiState);

        // With no coins left, a bell opens the store instead.
        Game.Run("click GachaController.Buy1", "wait 1");
        Assert.True(StoreBoard.instance.gameObject.activeSelf);
        Assert.Equal(0, GeneralStats.coins.content);
        Assert.Equal(13, Owned());
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void ElevenBellsGiveANewSkinWhenTheFirstTenGaveNone()
    {
        OpenGacha(1000);
        // Seven hats are owned and hats[7] is not.
        for (int i = 0; i < 7; i++) hats[i].AddOne();
        Random.InitState(16); // the first ten bells miss the last hat
        Game.Run("click GachaController.Buy2");
        // The eleventh bell must give hats[7]: 7 owned + 11 bells = 18.
        CloseBells(11);
        Assert.Equal(-1, hats[7].state.content);
        Assert.Equal(18, Owned());
    }

    [Fact]
    public void EachCollectionHasItsOwnFreeBell()
    {
        OpenGacha(0);
        Game.Run("click GachaController.Buy1");
        CloseBells(1);
        Game.Run("click GachaController.LerpToNextCollection", "wait 1", "click GachaController.Buy1");
        CloseBells(1);
        Assert.Equal(1, Owned());
        Assert.Equal(1, GeneralStats.idSkins.Values.Count(s => s.collection == MetaCategory.Collection.Kigurumis && s.state.content == -1));
        Game.Run("click GachaController.Buy1", "wait 1");
        Assert.True(StoreBoard.instance.gameObject.activeSelf);
    }
}
