/*
 * Quests are completed by calling DailySystem.QuestEvent with each quest's target quantity. The
 * tests then follow the result through the banner queue on UIController and through the quest
 * board's rows, chest and reset buttons. Money adds coins, hard coins and wood, so a reward in any
 * of them shows up as a single change. Rewards whose kind is chosen at random are checked against
 * each allowed outcome. The cycle test moves DailySystem.startTime back instead of waiting twelve
 * hours.
 */
using UnityEngine;
using Xunit;

// The daily quests (DailySystem), their banner (QuestNotification) and the quest board (QuestsBoard).
public class QuestTests
{
    // A save past the tutorial, on the main screen.
    static void Boot(string prefs = "\"tutorialPhase\": -1")
    {
        Game.Play(prefs);
    }

    /// <summary>
    /// The current quest list is replaced by resets and new cycles, so callers read it again each
    /// time instead of keeping a reference.
    /// </summary>
    static DailyMeta Q(int i) { return DailySystem.currentQuests[i]; }

    /// <summary>
    /// A single event of the full target quantity completes quest i.
    /// </summary>
    static void Complete(int i) { DailySystem.QuestEvent(Q(i).quest, Q(i).targetQuantity); }

    static int Money() { return GeneralStats.coins.content + GeneralStats.hardCoins.content + GeneralStats.wood.content; }

    [Fact]
    public void ACompletedQuestIsAnnouncedThenItsRewardIsClaimedOnTheBoard()
    {
        Boot();
        Complete(0);
        Complete(1);
        // Both completions queue a banner. After half a second the first banner has left the queue
        // and shows as complete, leaving one queued.
        Assert.Equal(2, UIController.instance.notificationQueue.Count);
        Game.Wait(0.5f);
        Assert.Equal(Q(0).GetDescription(), QuestNotification.instance.descriptionText.text);
        Assert.Equal(Q(0).targetQuantity + "/" + Q(0).targetQuantity, QuestNotification.instance.quantityText.text);
        Assert.True(QuestNotification.instance.completeIcon.activeSelf);
        Assert.Single(UIController.instance.notificationQueue);
        // The second banner follows within four seconds, and delayedNotifications clears once both
        // have been shown.
        Game.Until(() => QuestNotification.instance.descriptionText.text == Q(1).GetDescription(), 4);
        Assert.True(QuestNotification.instance.completeIcon.activeSelf);
        Game.Until(() => !UIController.instance.delayedNotifications, 4);

        Game.Run("click UIController.QuestButton", "wait 1");
        var row = QuestsBoard.instance.currentQuests[0];
        Assert.Equal(Q(0).GetTitle(), row.titleText.text);
        Assert.True(row.rewardButton.gameObject.activeSelf);
        // Only completed quests show a reward button, and quest 2 was not completed.
        Assert.False(QuestsBoard.instance.currentQuests[2].rewardButton.gameObject.activeSelf);
        int coins = GeneralStats.coins.content, wood = GeneralStats.wood.content;
        Game.Run("click QuestsBoard.GetRewardOnClick 0", "wait 1");
        int dc = GeneralStats.coins.content - coins, dw = GeneralStats.wood.content - wood;
        // The reward for quest 0 is either 25 coins or 40 wood, so either change is accepted.
        Assert.True(dc == 25 && dw == 0 || dc == 0 && dw == 40, dc + " coins, " + dw + " wood");
        Assert.Equal(1, Q(0).state.content);
        Assert.True(FishingPopup.instance.gameObject.activeSelf);
        // Claiming opens a popup; the first back closes it and the second closes the board,
        // returning to Main.
        Game.Run("back", "wait 0.5", "back", "wait 1");
        Assert.True(QuestsBoard.instance == null);
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void TheChestOpensOnceAllThreeRewardsAreClaimed()
    {
        Boot();
        for (int i = 0; i < 3; i++) Complete(i);
        // Only quests 0 and 1 are claimed, each followed by a back that closes its reward popup.
        // While the third reward is unclaimed the chest shows its timer, and clicking it pays
        // nothing.
        Game.Run("click UIController.QuestButton", "wait 1", "click QuestsBoard.GetRewardOnClick 0", "back", "click QuestsBoard.GetRewardOnClick 1", "back");
        int money = Money();
        Game.Run("click QuestsBoard.GetChestRewardOnClick");
        Assert.Equal(money, Money());
        Assert.True(QuestsBoard.instance.activeChestTimerGO.activeSelf);

        Game.Run("click QuestsBoard.GetRewardOnClick 2", "back", "wait 1");
        Assert.True(QuestsBoard.instance.openMeTextGO.activeSelf);
        money = Money();
        Game.Run("click QuestsBoard.GetChestRewardOnClick", "wait 1");
        // The chest pays a total change of 200 or 10. It is then marked as received, and a later
        // click adds no money.
        Assert.Contains(Money() - money, new[] { 200, 10 });
        Assert.True(DailySystem.isFinalRewardReceived.content);
        Assert.False(QuestsBoard.instance.activeChestTimerGO.activeSelf);
        Assert.True(QuestsBoard.instance.inactiveChestTimerGO.activeSelf);
        money = Money();
        Game.Run("back", "click QuestsBoard.GetChestRewardOnClick");
        Assert.Equal(money, Money());
    }

    [Fact]
    public void AHardResetCostsShellsThatDoubleEachTime()
    {
        // The save starts with 25 hard coins. The first hard reset costs 10, leaving 15. The next
        // price, 20, shows in red because 15 is short of it, and the second click opens the store
        // without charging.
        Boot("\"tutorialPhase\": -1, \"hardCoins\": 25");
        Complete(0);
        int first = DailySystem.quests[0].content;
        Game.Run("click UIController.QuestButton", "wait 1", "click QuestsBoard.HardResetQuests", "wait 1");
        Assert.Equal(15, GeneralStats.hardCoins.content);
        Assert.Equal(1, DailySystem.hardResetTimes.content);
        // A reset switches quests[0] between 0 and 1, so 1 - first is the new set. The fresh
        // quest's progress starts at 0.
        Assert.Equal(1 - first, DailySystem.quests[0].content);
        Assert.Equal(0, Q(0).currentQuantity.content);
        Assert.Equal("0/" + Q(0).targetQuantity, QuestsBoard.instance.currentQuests[0].progressBarText.text);
        Assert.Equal("20", QuestsBoard.instance.resetHardQuantityText.text);
        Assert.Equal(Color.red, QuestsBoard.instance.resetHardQuantityText.color);
        // The board is on the back stack exactly once after the reset, so the reset did not push
        // it again.
        Assert.Single(BackStackAndroid.stack, i => i == QuestsBoard.instance);

        Game.Run("click QuestsBoard.HardResetQuests", "wait 1");
        Assert.Equal(15, GeneralStats.hardCoins.content);
        Assert.Equal(1, DailySystem.hardResetTimes.content);
        Assert.True(StoreBoard.instance != null);
    }

    [Fact]
    public void ARewardedAdResetsTheQuestsOncePerCycle()
    {
        Boot();
        int first = DailySystem.quests[0].content;
        Game.Run("click UIController.QuestButton", "wait 1.5");
        Assert.True(QuestsBoard.instance.resetQuestsButtonGO.activeSelf);
        // Counting the ads shown so far lets the test pick out the one the reset click shows.
        int ads = IronSource.Agent.shown.Count;
        Game.Run("click QuestsBoard.ResetQuests", "wait 1.5");
        Assert.Equal("rewarded", IronSource.Agent.shown[ads]);
        Assert.Equal(1 - first, DailySystem.quests[0].content);
        Assert.True(DailySystem.resetDone.content);
        Assert.False(QuestsBoard.instance.resetQuestsButtonGO.activeSelf);
        Assert.False(Publi.onVideo);
    }

    [Fact]
    public void ANewTwelveHourCycleRenewsTheQuestsAndTheResets()
    {
        Boot();
        Complete(0);
        DailySystem.resetDone.SetValue(true);
        DailySystem.hardResetTimes.SetValue(2);
        DailySystem.isFinalRewardReceived.SetValue(true);
        int first = DailySystem.quests[0].content;
        // 43200 seconds is twelve hours. Moving the start back by that much makes the next update
        // begin a new cycle. The new cycle switches the quest set and clears the progress, the ad
        // reset, the hard-reset count and the chest.
        DailySystem.startTime.SetValue(DailySystem.startTime.content - 43200);
        Game.Wait(1.5f);
        Assert.Equal(1 - first, DailySystem.quests[0].content);
        Assert.Equal(0, Q(0).currentQuantity.content);
        Assert.False(DailySystem.resetDone.content);
        Assert.Equal(0, DailySystem.hardResetTimes.content);
        Assert.False(DailySystem.isFinalRewardReceived.content);
    }

    [Fact]
    public void TutorialQuestsCountOnlyFromTheChestQuestPhase()
    {
        // With empty prefs no tutorialPhase is given, and the three quest values start as 0, -5
        // and 3.
        Boot("");
        Assert.Equal(new[] { 0, -5, 3 }, System.Array.ConvertAll(DailySystem.quests, q => q.content));
        Assert.Equal(QuestType.FindReliq, Q(1).quest);
        // Before the OpenChestQuest phase a FindReliq event is not counted. From that phase on it
        // counts and queues a banner.
        DailySystem.QuestEvent(QuestType.FindReliq, 1);
        Assert.Equal(0, Q(1).currentQuantity.content);
        GeneralStats.tutorialPhase.SetValue(TutorialList.TutorialPhase.OpenChestQuest);
        DailySystem.QuestEvent(QuestType.FindReliq, 1);
        Assert.Equal(1, Q(1).currentQuantity.content);
        Assert.Single(UIController.instance.notificationQueue);
    }
}
