using System.Collections.Generic;
using UnityEngine;

public class PageFillerRelic : PageFiller
{
    public MetaList metaList;
    public List<Transform> itemTransformList;
    public Transform dynamicUITransform;
    [HideInInspector]
    public Transform currentDynamicUI;
    public override void UpdatePage() { }
    public void MarkNoNew() { }
    public void ResetBlinks() { }
}
