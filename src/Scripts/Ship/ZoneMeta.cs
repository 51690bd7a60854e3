using UnityEngine;
using UnityEngine.Events;

//Data for zones, this last three categories are used to define which relic they should give, which skin, which cat to focus on and such.
public class ZoneMeta : Meta
{
    public BoatMeta[] boats;
    public CatMeta zoneCat;
    public RelicMeta zonerelic;
    public SkinMeta relicSkin;
    public Color[] logoColors;

    [System.NonSerialized]
    public PrefParent zonePref;
}
