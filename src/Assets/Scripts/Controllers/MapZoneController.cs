/*
 * Greys out or restores one map zone: every part gets the MapController's greyscale material with
 * blockedTint, or its default material with white.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class MapZoneController : MonoBehaviour
{
    public MapController mapController;

    public SpriteRenderer[] parts;

    public void SetBlocked (bool _blocked)
    {
        foreach(SpriteRenderer part in parts)
        {
            part.material = _blocked ? mapController.greyScaleMaterial : mapController.defaultMaterial;
            part.color = _blocked ? mapController.blockedTint : Color.white;
        }
    }
}
