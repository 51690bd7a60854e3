using UnityEngine;

// Arrival of a special boat in the zone's reveal animation, in place of the sideways slide (Zone.StartAnim):
// it comes in from 'offset' to its place.
public class SpecialAnimFX : MonoBehaviour
{
    public Vector3 offset = new Vector3(0, 6, 0);

    public void Init()
    {
        transform.localPosition = offset;
    }
    public void Prog(float _t)
    {
        transform.localPosition = Vector3.Lerp(offset, Vector3.zero, _t);
    }
}
