/*
 * Boots the game through its test host and checks the opening flow. A fresh boot plays the intro
 * with the boat hidden, then reaches the main screen. A second boot on the same save and cloud
 * file skips the intro and keeps the coins, and back on the main screen opens the quit prompt.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchPlaysTheIntroThenLandsOnTheMainScreen()
    {
        Game.Boot();
        Assert.Equal(UIState.IntroFX, UIController.uiState);
        Assert.False(GameControl.instance.boat.gameObject.activeSelf);
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        Assert.True(GameControl.instance.boat.gameObject.activeSelf);
        Assert.True(Director.instance.eventSystem.activeSelf);
        Assert.Contains("[coinsText] 100", Host.Screen());
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void ARestartKeepsTheProgressAndSkipsTheIntro()
    {
        Game.Boot();
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        GeneralStats.AddCoins(50);
        Game.Wait(1);
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.Equal(UIState.Main, UIController.uiState);
        // 150 is the 100 coins a new save starts with, as the first test shows, plus the 50 added
        // before the restart.
        Assert.Equal(150, GeneralStats.coins.content);
        Assert.Contains("[coinsText] 150", Host.Screen());
    }

    [Fact]
    public void BackOnTheMainScreenAsksToQuit()
    {
        Game.Boot();
        Game.Until(() => UIController.uiState == UIState.Main, 10);
        Game.Run("back");
        Assert.True(QuitPopUp.Instance.gameObject.activeSelf);
        Game.Run("click QuitPopUp.QuitGame");
        Assert.True(Application.quitting);
    }
}
