using UnityEngine;

public class HeightmapProcessorFX : MonoBehaviour
{
    public static HeightmapProcessorFX instance;
    public int width = 256;

    void Awake()
    {
        instance = this;
    }
    public float GetSimple(int _x)
    {
        return 0;
    }
}
