/*
 * Grants a quest reward of wood, coins or shells. Initialize swaps the serialized quantity for a
 * ServerInt keyed by family and index. Apply lazily creates shared per-level ServerInts, opens a
 * FishingPopup above the quest board, adds a level bonus to the base amount, credits GeneralStats
 * and shows the total.
 */
using UnityEngine;

public class RewardMeta : ScriptableObject
{
    public RewardType type;
    public int quantity = 1;

    public enum RewardType
    {
        Wood,
        Coins,
        Shell
    }

    private const int woodperlevel = 50;
    private const int coinperlevel = 25;
    private const int hardperlevel = 5;

    private static ServerInt r_woodperlevel;
    private static ServerInt r_coinperlevel;
    private static ServerInt r_hardperlevel;

    /// <summary>
    /// One per asset; stays null until Initialize, and then final_quantity falls back to quantity.
    /// </summary>
    [System.NonSerialized]
    private ServerInt r_quantity;

    private static void GetServerVars()
    {
        // Created once and shared by all assets, each with its constant as default.
        if (r_woodperlevel == null)
        {
            r_woodperlevel = new ServerInt("questrewards_levelwood", woodperlevel);
            r_coinperlevel = new ServerInt("questrewards_levelcoin", coinperlevel);
            r_hardperlevel = new ServerInt("questrewards_levelhard", hardperlevel);
        }
    }
    public void Initialize(int _index, int _family)
    {
        // Family 2, index 5 gives key "questrewards_2_5", with quantity as the default.
        r_quantity = new ServerInt("questrewards_" + _family + "_" + _index, quantity);
    }
    private int final_quantity
    {
        get
        {
            if (r_quantity != null)
                return r_quantity.content;
            return quantity;
        }
    }

    public void Apply()
    {
        GetServerVars();
        Tutorial.instance.GetQuestReward();
        MelvovexAudio.WEvent("popup");
        FishingPopup menu = PopupPool.Instance.ReusePopup<FishingPopup>();
        menu.ForceQuestMenu();
        menu.ForceOrder(QuestsBoard.instance.questCanvas.sortingOrder + 3);
        int finalq = final_quantity;
        switch (type)
        {
            // Any other type grants nothing, though the popup has already opened.
            default:
                break;

            case RewardType.Wood:
                // Level index + 1, capped at 39, is divided by 10 as an integer, so the bonus is 0
                // to 3 steps. Index 24 gives min(25, 39) / 10 = 2, which with the default 50 adds
                // 100 wood.
                finalq += r_woodperlevel.content * (Mathf.Min(GeneralStats.GetCurrentLevel().index + 1, 39) / 10);
                GeneralStats.AddWood(finalq);
                menu.Wood(finalq, 4);
                break;

            case RewardType.Coins:
                finalq += r_coinperlevel.content * (Mathf.Min(GeneralStats.GetCurrentLevel().index + 1, 39) / 10);
                GeneralStats.AddCoins(finalq);
                menu.Money(finalq,false);
                break;
            case RewardType.Shell:
                finalq += r_hardperlevel.content * (Mathf.Min(GeneralStats.GetCurrentLevel().index + 1, 39) / 10);
                GeneralStats.AddHard(finalq);
                menu.HardMoney(finalq,false);
                break;
        }
    }
}
