using UnityEngine;

//The Spine tail sets its own material on its mesh every frame; this puts the chosen one (masked or not) back after it.
public class TailReplacerFX : MonoBehaviour
{
    [System.NonSerialized]
    public Material material;
    Renderer rend;

    void Awake()
    {
        rend = GetComponent<Renderer>();
    }

    /// <summary>
    /// LateUpdate runs after every Update, so this lands after the tail sets its own material.
    /// </summary>
    void LateUpdate()
    {
        if (material != null)
        {
            rend.sharedMaterial = material;
        }
    }
}
