using UnityEngine;
using UnityEngine.UI;

//How many bells of a purchase are still to open.
public class MoreGachasNumber : MonoBehaviour
{
    public static MoreGachasNumber instance;
    public Text number;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        number.enabled = GeneralStats.bellsLeft > 0;
        number.text = GeneralStats.bellsLeft.ToString();
    }
}
