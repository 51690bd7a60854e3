using UnityEngine;
using UnityEngine.UI;

public class ScrollerCell : MonoBehaviour
{
    public ScrollerCellType scrollerCellType;
    public bool isSideScrollerCell;
    public Image backgroundImage;
    public Transform itemImage;
    public Meta meta;
    public int quantity;
    public Cat itemCat;
    public Skin itemSkin;
}
