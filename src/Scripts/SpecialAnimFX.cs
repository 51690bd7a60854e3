using UnityEngine;

public class SpecialAnimFX : MonoBehaviour
{
    public void Init()
    {
    }
    public void Prog(float _t)
    {
    }
}
