using System.Collections.Generic;
using UnityEngine;

//A page of the crew editor: the owned cats (or skins), each with how many are left to seat; none left darkens the cell.
public class PageFillerEdit : PageFiller
{
    public ScrollerCellType scrollerCellType;
    public List<ScrollerCell> itemTransformList;
    public int catOrder = 10;
    public string layer = "GUI";

    public override void UpdatePage()
    {
        List<Meta> owned = new List<Meta>();
        foreach (Meta m in (scrollerCellType == ScrollerCellType.Cat ? GeneralStats.catMetaList : GeneralStats.skinMetaList).allMetas)
        {
            if (m.state.content != 0)
            {
                owned.Add(m);
            }
        }

        for (int i = 0; i < itemTransformList.Count; i++)
        {
            ScrollerCell cell = itemTransformList[i];
            cell.gameObject.SetActive(i < owned.Count);
            if (i >= owned.Count)
            {
                ClearCell(cell);
                continue;
            }
            SetupCell(cell, owned[i], catOrder, layer);
            cell.scrollerCellType = scrollerCellType;
            CatMeta catMeta = owned[i] as CatMeta;
            SkinMeta skinMeta = owned[i] as SkinMeta;
            cell.quantity = catMeta != null ? catMeta.left : skinMeta.left;
            cell.backgroundImage.color = cell.quantity < 1 ? new Color(0, 0, 0, 0.8f) : Color.white;
            //New ones seen here stop being new when the editor closes (EditPager.CleanDirtyMeta).
            if (owned[i].state.content < 0)
            {
                if (catMeta != null) catMeta.isDirty = true;
                else skinMeta.isDirty = true;
            }
        }
    }
}
