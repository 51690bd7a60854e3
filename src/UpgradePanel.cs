/*
 * Draws one level of the boat's upgrade path. PrepareForLvl shows that level's icon. Only for the
 * level right after the boat's current state does it also show wood, coin and hard costs, the
 * build time and a buy button that is enabled when all three are affordable. Buy pays those costs,
 * records the start time and hands the wait to UIController.
 */
using UnityEngine;
using UnityEngine.UI;

// A page of the upgrade menu: the boat at one state and, for the next state, its costs, time and buy button.
public class UpgradePanel : MonoBehaviour
{
    public Image boatIcon;
    public GameObject costs;
    public Text woodText;
    public Text coinText;
    public Text hardText;
    public Text timeText;
    public Button buyButton;

    int lvl;

    void Awake()
    {
        buyButton.onClick.AddListener(Buy);
    }

    public void PrepareForLvl(int _lvl)
    {
        lvl = _lvl;
        BoatMeta meta = GameControl.instance.boat.meta;
        boatIcon.sprite = meta.icons[lvl];

        // Cost arrays are indexed by the level reached minus one. At state 2, the page for level 3
        // is the next one and reads index 2. Every other level shows only its icon.
        bool next = lvl == meta.state.content + 1;
        costs.SetActive(next);
        buyButton.gameObject.SetActive(next);
        if (next)
        {
            int wood = meta.r_woodCosts[lvl - 1].content;
            int coin = meta.r_coinCosts[lvl - 1].content;
            int hard = meta.r_hardCoinCosts[lvl - 1].content;
            woodText.text = wood.ToString();
            coinText.text = coin.ToString();
            hardText.text = hard.ToString();
            // Red marks a currency the player is short of.
            woodText.color = GeneralStats.wood.content >= wood ? Color.white : Color.red;
            coinText.color = GeneralStats.coins.content >= coin ? Color.white : Color.red;
            hardText.color = GeneralStats.hardCoins.content >= hard ? Color.white : Color.red;
            timeText.text = GeneralStats.TimeLeftToString(meta.upgradeTimes[lvl - 1]);
            buyButton.interactable = GeneralStats.wood.content >= wood && GeneralStats.coins.content >= coin && GeneralStats.hardCoins.content >= hard;
        }
    }

    // Pays the next state's costs and starts its construction (UIController counts it down and opens it).
    public void Buy()
    {
        BoatMeta meta = GameControl.instance.boat.meta;
        // For the next page, state.content equals lvl - 1, so these are the costs that page
        // showed. They are checked again because balances may have changed since it was drawn.
        int wood = meta.r_woodCosts[meta.state.content].content;
        int coin = meta.r_coinCosts[meta.state.content].content;
        int hard = meta.r_hardCoinCosts[meta.state.content].content;
        if (GeneralStats.wood.content < wood || GeneralStats.coins.content < coin || GeneralStats.hardCoins.content < hard)
            return;
        MelvovexAudio.WEvent("buy");
        GeneralStats.AddWood(-wood);
        GeneralStats.AddCoins(-coin);
        GeneralStats.AddHard(-hard);
        // The build is stored as a start time in seconds, and the boat's slot timers pause while
        // it runs.
        meta.upgradeStart.SetValue(GeneralStats.NowSeconds());
        GameControl.instance.boat.PauseSlotTimers();

        Tutorial.instance.BoatUpgrading();
        UpgradeController.instance.Close();
        UIController.instance.UpgradeActive(true, false);
    }
}
