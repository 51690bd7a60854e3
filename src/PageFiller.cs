using UnityEngine;

//Common base of the page fillers: a page shows the metas given to it.
public class PageFiller : MonoBehaviour
{
    public virtual void UpdatePage()
    {
    }

    //Shows the meta's sailor in the cell (the cat, or a maniqui wearing the skin); the cell's previous sailor goes back to the pool.
    protected void SetupCell(ScrollerCell cell, Meta meta, int order, string layer)
    {
        // The old sailor is returned first, so refilling a cell doesn't keep taking from the pool.
        // A CatMeta gets its own sailor; any other meta gets a maniqui, wearing the skin only for
        // a SkinMeta.
        ClearCell(cell);
        cell.meta = meta;
        cell.itemSkin = meta is SkinMeta ? SailorPool.GetSkin(meta as SkinMeta) : null;
        cell.itemCat = meta is CatMeta ? SailorPool.GetCat(meta as CatMeta) : SailorPool.GetManiqui();
        cell.itemCat.transform.SetParent(cell.itemImage.transform);
        cell.itemCat.transform.localPosition = Vector3.zero;
        cell.itemCat.transform.localScale = Vector3.one;
        cell.itemCat.SetupSkin(cell.itemSkin);
        cell.itemCat.SetupOrder(order);
        cell.itemCat.SetupLayer(layer);
    }

    protected void ClearCell(ScrollerCell cell)
    {
        SailorPool.ReturnSailor(cell.itemCat, cell.itemSkin);
        cell.itemCat = null;
        cell.itemSkin = null;
    }
}
