using UnityEngine;

public class TailReplacerFX : MonoBehaviour
{
    public Material material;
}
