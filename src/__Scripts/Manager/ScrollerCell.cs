using UnityEngine;
using UnityEngine.UI;

//A cell of a page: shows one meta's sailor (itemCat, with itemSkin on a maniqui for a skin) under itemImage.
public class ScrollerCell : MonoBehaviour
{
    public ScrollerCellType scrollerCellType;
    //Cells at the sides of the scroller take a flatter drag as an item drag.
    public bool isSideScrollerCell;
    public Image backgroundImage;
    public Image itemImage;
    /// <summary>
    /// NonSerialized keeps these runtime values out of the prefab, so every cell starts with
    /// defaults.
    /// </summary>
    [System.NonSerialized]
    public Meta meta;
    [System.NonSerialized]
    public int quantity;
    [System.NonSerialized]
    public Cat itemCat;
    [System.NonSerialized]
    public Skin itemSkin;
}
