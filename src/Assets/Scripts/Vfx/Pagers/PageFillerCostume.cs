using System.Collections.Generic;
using UnityEngine;

public class PageFillerCostume : PageFiller
{
    public MetaList metaList;
    public List<ScrollerCell> itemTransformList;
    public int catOrder;
    public string layer;
    public override void UpdatePage() { }
}
