using UnityEngine;

//PrefParent for worlds
public class WorldPref : Pref
{
}
