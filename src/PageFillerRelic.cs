using System.Collections.Generic;
using UnityEngine;

//A page of the relic collection: the zone's relics, the ones not found dark, the new ones blinking.
public class PageFillerRelic : PageFiller
{
    public MetaList metaList;
    public List<SpriteRenderer> itemTransformList;
    //Where the pager puts the zone's own UI, and the one there now.
    public Transform dynamicUITransform;
    [System.NonSerialized]
    public Transform currentDynamicUI;

    List<SpriteRenderer> blinks = new List<SpriteRenderer>();

    public override void UpdatePage()
    {
        ResetBlinks();
        for (int i = 0; i < itemTransformList.Count; i++)
        {
            SpriteRenderer rend = itemTransformList[i];
            // Renderers past the meta count are hidden.
            rend.gameObject.SetActive(i < metaList.allMetas.Length);
            if (i >= metaList.allMetas.Length) continue;
            Meta meta = metaList.allMetas[i];
            rend.sprite = meta.sprite;
            // State above 0 is found (white), anything else is dark; 2 is new and also blinks.
            rend.color = meta.state.content > 0 ? Color.white : Color.black;
            if (meta.state.content == 2)
            {
                blinks.Add(rend);
            }
        }
    }

    void Update()
    {
        foreach (SpriteRenderer rend in blinks)
        {
            // Alpha swings between 0.4 and 1 once a second.
            rend.color = new Color(1f, 1f, 1f, Mathf.Lerp(0.4f, 1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)));
        }
    }

    //The new relics of the page are seen now (they keep blinking while the page is up).
    public void MarkNoNew()
    {
        // The blink list is not touched here, so blinking goes on until the next UpdatePage calls
        // ResetBlinks.
        foreach (Meta meta in metaList.allMetas)
        {
            if (meta.state.content == 2)
            {
                meta.state.SetValue(1);
            }
        }
    }

    public void ResetBlinks()
    {
        // Back to full white before clearing, so a renderer stopped mid-blink is not left faded.
        foreach (SpriteRenderer rend in blinks)
        {
            rend.color = Color.white;
        }
        blinks.Clear();
    }
}
