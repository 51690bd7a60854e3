using System.Collections.Generic;
using UnityEngine;

public class PageFillerEdit : PageFiller
{
    public List<ScrollerCell> itemTransformList;
    public override void UpdatePage() { }
}
