/*
 * Fills a fixed set of closet cells from a meta list. Cell i shows meta i, and cells past the list
 * are hidden and cleared. A meta whose state equals Content.Locked gets SetLocked on its cell's
 * cat after the cell is set up.
 */
using System.Collections.Generic;
using UnityEngine;

//A page of the closet: every cat or costume of the list, the locked ones dark.
public class PageFillerCostume : PageFiller
{
    public MetaList metaList;
    public List<ScrollerCell> itemTransformList;
    [HideInInspector]
    public int catOrder;
    [HideInInspector]
    public string layer = "GUI";

    public override void UpdatePage()
    {
        for (int i = 0; i < itemTransformList.Count; i++)
        {
            ScrollerCell cell = itemTransformList[i];
            // With 5 metas and 8 cells, cells 5 to 7 are hidden. If there are more metas than
            // cells, the extra metas get no cell.
            cell.gameObject.SetActive(i < metaList.allMetas.Length);
            if (i >= metaList.allMetas.Length)
            {
                ClearCell(cell);
                continue;
            }
            SetupCell(cell, metaList.allMetas[i], catOrder, layer);
            if (metaList.allMetas[i].state.content == Content.Locked)
            {
                cell.itemCat.SetLocked();
            }
        }
    }
}
