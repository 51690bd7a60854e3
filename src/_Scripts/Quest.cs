using UnityEngine;
using UnityEngine.UI;

// A row of the quest board (QuestsBoard.currentQuests).
public class Quest : MonoBehaviour
{
    public Text titleText;
    public Text descriptionText;
    public GameObject progressBar;
    public Image progressBarImage;
    public Text progressBarText;
    public GameObject checkBox;
    public Button rewardButton;
}
