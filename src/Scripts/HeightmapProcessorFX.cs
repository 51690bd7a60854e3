using UnityEngine;

// The looping wave profile the water meshes sample (WaterHeightmapFX): 'width' heights made once.
public class HeightmapProcessorFX : MonoBehaviour
{
    public static HeightmapProcessorFX instance;
    public int width = 256;
    float[] heights;

    void Awake()
    {
        instance = this;
        heights = new float[width];
        for(int i = 0; i < width; i++)
        {
            float a = 2 * Mathf.PI * i / width;
            heights[i] = Mathf.Sin(a) * 0.6f + Mathf.Sin(a * 3) * 0.3f + Mathf.Sin(a * 7) * 0.1f;
        }
    }
    public float GetSimple(int _x)
    {
        return heights[_x];
    }
}
