/*
 * Scrolls the heightmap offset and a second material offset leftward each frame. When sync is set,
 * both offsets are read from that instance and local writes are dropped, so linked surfaces move
 * in step.
 */
using UnityEngine;

public class WaterRipplesFX : MonoBehaviour
{
    public WaterRipplesFX sync;
    public MeshRenderer rend;
    public WaterHeightmapFX heightmap;

    private float m_ripple;
    private float ripple
    {
        get
        {
            if (sync != null)
            {
                return sync.ripple;
            }
            else
            {
                return m_ripple;
            }
        }
        set
        {
            if (sync == null)
                m_ripple = value;
        }
    }
    public float vel = 0.1f;
    private float m_ripple2;
    private float ripple2
    {
        get
        {
            if (sync != null)
            {
                return sync.ripple2;
            }
            else
            {
                return m_ripple2;
            }
        }
        set
        {
            if (sync == null)
                m_ripple2 = value;
        }
    }
    public float vel2 = 0.15f;

    /// <summary>
    /// Keeps the remainder within 0..m even for negative x; for example, mod(-0.2, 1) gives 0.8.
    /// </summary>
    private float mod(float x, float m)
    {
        float r = x % m;
        return r < 0 ? r + m : r;
    }

    void Update()
    {
        // Wrapping at 1/uScale keeps disp * uScale within 0..1 for the heightmap's UV lookup.
        ripple = mod(ripple + Time.deltaTime * -vel, 1f / heightmap.uScale);
        ripple2 = mod(ripple2 + Time.deltaTime * -vel*vel2, 1f);
        heightmap.disp = ripple;
        rend.material.SetFloat("_Disp2", ripple2);
    }
}
