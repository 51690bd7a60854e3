/*
 * Scrolls two material offsets each frame: _Disp wraps at 1/_UScale, so _Disp times that scale
 * stays below one, and _Disp2 wraps at 1.
 */
using UnityEngine;

public class WaterRipples2FX : MonoBehaviour
{
    public MeshRenderer rend;
    private float ripple;
    public float vel = 0.1f;
    private float ripple2;
    public float vel2 = 0.15f;

    void Update()
    {
        ripple = (ripple + Time.deltaTime * vel) % (1f / rend.material.GetFloat("_UScale"));
        ripple2 = (ripple2 + Time.deltaTime * vel2) % 1f;
        rend.material.SetFloat("_Disp", ripple);
        rend.material.SetFloat("_Disp2", ripple2);
    }
}
